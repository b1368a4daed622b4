/*
 * Builds the orthographic projection and model-view matrices for the preprocessor's OpenGL view,
 * using the fixed-function matrix stack, and reads them back as model-view-projection matrices and
 * their inverses. The view combines an arcball rotation, a model bounding box (limits) that gives
 * the view's center and size, two scroll positions, and a zoom-in-frame matrix that builds up over
 * successive framed zooms. SelectArea stores a screen frame and a rendering mode, and the next
 * setupProjection uses that frame either to zoom or to narrow picking. SetupViewport must have
 * read the GL viewport before SetupMatrices, because the projection is built from those
 * dimensions. Undo/redo records and the XML "Camera" element hold the same rotation, frame matrix,
 * frame scale and scroll state.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Graphics.ArcBallRotation;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Xml.Linq;
using System.Xml;

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Holds all camera state shared by rendering, picking, undo/redo and project serialization for
    /// one rendering manager.
    /// </summary>
    public class PreCamera
    {
        /// <summary>
        /// Built around this camera instance. Undo and redo records are restored through
        /// ApplyUndoRedoRecord.
        /// </summary>
        private ModelViewUndoRedoStack undoRedoStack;

        private Arcball arcBall;
        private RenderingManager rendering;

        /// <summary>
        /// Model bounding box. Its midpoint is the view center, and half its diagonal sets the size
        /// of the orthographic volume.
        /// </summary>
        private CcBoundingBox limits;

        /// <summary>
        /// Multipliers applied to half the bounding-box diagonal. Near and far are negated when
        /// passed to GL.Ortho.
        /// </summary>
        private readonly double clip_plane_left = -1;
        private readonly double clip_plane_right = 1;
        private readonly double clip_plane_top = 1;
        private readonly double clip_plane_bot = -1;
        private readonly double clip_plane_near = -100;
        private readonly double clip_plane_far = 100;

        /// <summary>
        /// Maps the selection frame onto the whole viewport. The zoom sits on the diagonal and the
        /// pan in row 3, matching OpenTK's row-vector layout.
        /// </summary>
        private Matrix4d pickMatrix;
        private Matrix4d newZoomInFrameMatrix;
        /// <summary>
        /// Set by ResetCamera. While it is set, framed projections skip the stored frame matrix,
        /// and the next framed zoom replaces that matrix instead of composing with it.
        /// </summary>
        private bool resetZoomInFrameMatrix;
        /// <summary>
        /// One-shot request from SelectArea in Render mode. The next setupProjection clears it.
        /// </summary>
        private bool is_zoom_in_frame;

        /// <summary>
        /// ResetCamera sets all three to 1. Only their maximum is read, for scrolling.
        /// </summary>
        private float isopar_scale_x;
        private float isopar_scale_y;
        private float isopar_scale_z;
        private float isopar_pan_x;
        private float isopar_pan_y;
        private float isopar_pan_z;

        private Matrix4d zoomInFrameMatrix;
        public Matrix4d ZoomInFrameMatrix { get { return zoomInFrameMatrix; } }

        /// <summary>
        /// Shrinks with each framed zoom by the square root of the frame-to-viewport area ratio. A
        /// 400x300 frame in an 800x600 viewport multiplies it by 0.5.
        /// </summary>
        public double ZoomInFrameScale { get; private set; }

        /// <summary>
        /// A value of 50 means centered. Each unit shifts the orthographic window by 1% of its
        /// width or height, times the largest isopar scale.
        /// </summary>
        public double HorizontalScrollPosition { get; private set; }
        public double VerticalScrollPosition { get; private set; }

        /// <summary>
        /// Holds MV times Proj, in OpenTK's row-vector order.
        /// </summary>
        public Matrix4d MVPMatrix { get; private set; }

        private Matrix4d mvMatrix;
        public Matrix4d MVMatrix { get { return mvMatrix; } }

        private Matrix4d projMatrix;
        public Matrix4d ProjMatrix { get { return projMatrix; } }

        public Matrix4d InverseMVPMatrix { get; private set; }
        public Matrix4d InverseMVMatrix { get; private set; }

        private Vector4 viewport;
        public Vector4 Viewport { get { return viewport; } }

        /// <summary>
        /// Starts true. SetupViewport clears it after reading the GL viewport, and setting it again
        /// forces another read.
        /// </summary>
        public bool NeedToUpdateViewport { get; set; }

        /// <summary>
        /// Center of the limits box. setupModelView moves this point to the origin before the
        /// rotation is applied.
        /// </summary>
        public double ViewCenterX { get { return (limits.Max.X + limits.Min.X) / 2; } }

        public double ViewCenterY { get { return (limits.Max.Y + limits.Min.Y) / 2; } }

        public double ViewCenterZ { get { return (limits.Max.Z + limits.Min.Z) / 2; } }

        /// <summary>
        /// Near plane distance after scaling by half the diagonal. GL.Ortho receives its negation.
        /// </summary>
        public double NearLimit { get; private set; }

        public double FarLimit { get; private set; }

        public event Action ResetCameraWasDone;

        /// <summary>
        /// ResetCamera needs DataCenter's bounding box to be available. During deserialization the
        /// limits are swapped for the default box, so DeserializeFrom can overwrite Min and Max
        /// separately.
        /// </summary>
        public PreCamera(Arcball arcBall, RenderingManager rendering)
        {
            this.arcBall = arcBall;
            this.arcBall.XAxisIsInverted = true;
            this.rendering = rendering;
            undoRedoStack = new ModelViewUndoRedoStack(this);
            projMatrix = new Matrix4d();
            mvMatrix = new Matrix4d();
            pickMatrix = Matrix4d.Identity;
            NeedToUpdateViewport = true;
            ResetCamera();

            this.arcBall.SetPredefinedProjection(UserPreferences.Instance.ViewportSettings.Projection);

            if (ActiveState.Deserializing)
            {
                limits = DataCenter.Instance.DefaultBoundingBox;
            }
        }

        /// <summary>
        /// Rereads the GL viewport only when flagged, so it is cheap to call every frame.
        /// </summary>
        public void SetupViewport()
        {
            if (NeedToUpdateViewport)
            {
                setupViewport();
                NeedToUpdateViewport = false;
            }
        }

        /// <summary>
        /// The order matters: the projection is built first, then the model-view, and
        /// updateMVPMatrices reads both back from GL. GL is left in Modelview mode afterwards.
        /// </summary>
        public void SetupMatrices()
        {
            setupProjection();
            setupModelView();
            updateMVPMatrices();
        }

        /// <summary>
        /// Loads the frame transform (framed zoom, selection frame, or stored frame matrix), then
        /// multiplies by an orthographic box sized from the limits and shifted by scroll, corrected
        /// for aspect ratio, then by a Y mirror.
        /// </summary>
        private void setupProjection()
        {
            GL.MatrixMode(MatrixMode.Projection);

            double viewport_width = Viewport[2];
            double viewport_height = Viewport[3];

            // Frame handling applies when zooming into a framed area, in post selection, and in
            // Select or Focus with a pick frame; colour picking reads the pixels under the frame
            // and falls through to the stored zoom-in-frame matrix.
            if (is_zoom_in_frame || rendering.Mode == RenderingMode.SelectPost || (rendering.Mode == RenderingMode.Select || rendering.Mode == RenderingMode.Focus) && SelectionManager.Instance.SelectionMethod != SelectionMethod.ColorPicking)
            {
                // Click points use window coordinates that grow downward, while the GL viewport
                // grows upward, so the mid Y is flipped against the viewport height.
                double mid_x = (SelectionManager.Instance.PointClick1.X + SelectionManager.Instance.PointClick2.X) / 2;
                double mid_y = Viewport[3] - (SelectionManager.Instance.PointClick1.Y + SelectionManager.Instance.PointClick2.Y) / 2;

                // A plain click with no drag is widened to the configured size under the cursor.
                double width = Math.Max(Math.Abs(SelectionManager.Instance.PointClick1.X - SelectionManager.Instance.PointClick2.X), ProjectSettings.Instance.SelectionSizeUnderCursor);
                double height = Math.Max(Math.Abs(SelectionManager.Instance.PointClick1.Y - SelectionManager.Instance.PointClick2.Y), ProjectSettings.Instance.SelectionSizeUnderCursor);

                if (is_zoom_in_frame)
                {
                    // Grows the frame along its short side so it matches the viewport aspect. For
                    // example, a 200x50 frame in 800x600 gives 4 > 1.33, so height becomes 150,
                    // and the scale shrinks by sqrt(30000/480000) = 0.25.
                    if (width / height > viewport_width / viewport_height)
                    {
                        height = width * (viewport_height / viewport_width);
                    }
                    else
                    {
                        width = height * (viewport_width / viewport_height);
                    }

                    ZoomInFrameScale *= Math.Sqrt(width * height / (viewport_width * viewport_height));
                }

                GL.LoadIdentity();

                bool valid_frame = (width >= 0 && height >= 0);

                if (valid_frame)
                {
                    // Translate followed by Scale maps each coordinate to zoom*p + pan, which
                    // sends the frame center to NDC 0. With width 800, frame center 600 and frame
                    // width 200, zoom is 4 and pan is -2, and NDC 0.5 maps to 0.
                    double pan_x = (viewport_width - 2 * (mid_x - Viewport[0])) / width;
                    double pan_y = (viewport_height - 2 * (mid_y - Viewport[1])) / height;
                    double zoom_x = viewport_width / width;
                    double zoom_y = viewport_height / height;

                    GL.Translate(pan_x, pan_y, 0.0);
                    GL.Scale(zoom_x, zoom_y, 1.0);

                    pickMatrix = Matrix4d.Identity;
                    pickMatrix[0, 0] = zoom_x;
                    pickMatrix[1, 1] = zoom_y;
                    pickMatrix[3, 0] = pan_x;
                    pickMatrix[3, 1] = pan_y;
                }

                // In row-vector order, the stored frame matrix applies first and the new frame
                // second, so repeated framed zooms compound. After a reset, GL keeps only the pick
                // transform.
                if (!resetZoomInFrameMatrix)
                {
                    if (!valid_frame)
                    {
                        GL.GetDouble(GetPName.ProjectionMatrix, out pickMatrix);
                    }

                    newZoomInFrameMatrix = Matrix4d.Mult(zoomInFrameMatrix, pickMatrix);

                    GL.LoadMatrix(ref newZoomInFrameMatrix);
                }

                // Only a framed zoom commits the result. Selection frames change the projection
                // for that one render and leave the stored matrix untouched.
                if (is_zoom_in_frame)
                {
                    if (!resetZoomInFrameMatrix)
                    {
                        zoomInFrameMatrix = newZoomInFrameMatrix;
                    }
                    else
                    {
                        if (valid_frame)
                        {
                            // The first framed zoom after a reset stores the pick transform alone,
                            // because the previous stored matrix was reset to identity.
                            zoomInFrameMatrix = pickMatrix;
                        }
                        else
                        {
                            GL.GetDouble(GetPName.ProjectionMatrix, out zoomInFrameMatrix);
                        }
                    }

                    // Both flags are one-shot, so later renders fall through to loading the stored
                    // matrix.
                    is_zoom_in_frame = false;
                    resetZoomInFrameMatrix = false;
                }
            }
            else
            {
                // Normal rendering reapplies the accumulated framed zoom.
                GL.LoadMatrix(ref zoomInFrameMatrix);
            }

            // Half the box diagonal sizes the view, with a floor of 1e-10 so an empty or flat box
            // still gives a volume. A 2x2x1 box gives 1.5, so left and right are ±1.5 and near and
            // far are -150 and 150.
            double diag_x = Math.Pow(limits.Max.X - limits.Min.X, 2);
            double diag_y = Math.Pow(limits.Max.Y - limits.Min.Y, 2);
            double diag_z = Math.Pow(limits.Max.Z - limits.Min.Z, 2);

            double diag = Math.Max(1e-10, Math.Sqrt(diag_x + diag_y + diag_z)) / 2;

            double left = diag * clip_plane_left;
            double right = diag * clip_plane_right;
            double bottom = diag * clip_plane_bot;
            double top = diag * clip_plane_top;
            double near = diag * clip_plane_near;
            double far = diag * clip_plane_far;
            NearLimit = near;
            FarLimit = far;

            // Both edges shift by the same amount, so scrolling pans without zooming. At position
            // 60 with scale 1, (50-60)/100*(-3) moves the ±1.5 window by +0.3.
            double isopar_scale = Math.Max(isopar_scale_x, Math.Max(isopar_scale_y, isopar_scale_z));
            double displacement = isopar_scale * (50 - HorizontalScrollPosition) / 100 * (left - right);
            left += displacement;
            right += displacement;
            displacement = isopar_scale * (50 - VerticalScrollPosition) / 100 * (top - bottom);
            bottom += displacement;
            top += displacement;

            // Widens whichever axis is too narrow about its center so the model keeps its
            // proportions. At 800x600 with a 3x3 window, x becomes 0 ± 0.5*3*800/600 = ±2.
            if (viewport_width > 0 && viewport_height > 0)
            {
                if (viewport_width * (top - bottom) > viewport_height * (right - left))
                {
                    GL.Ortho((left + right) / 2 - 0.5 * (top - bottom) * viewport_width / viewport_height, (left + right) / 2 + 0.5 * (top - bottom) * viewport_width / viewport_height, bottom, top, -near, -far);
                }
                else
                {
                    GL.Ortho(left, right, (bottom + top) / 2 - 0.5 * (right - left) * viewport_height / viewport_width, (bottom + top) / 2 + 0.5 * (right - left) * viewport_height / viewport_width, -near, -far);
                }
            }
            else
            {
                // A zero-size viewport skips the aspect correction, which would divide by zero.
                GL.Ortho(left, right, bottom, top, -near, -far);
            }

            // Negates eye-space Y before the orthographic mapping.
            GL.Scale(1f, -1f, 1f);
        }

        /// <summary>
        /// The translation is applied to vertices first, so the model center sits at the origin and
        /// the arcball rotation turns the model about it.
        /// </summary>
        private void setupModelView()
        {
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadMatrix(arcBall.GetRotationMatrixInArray());
            GL.Translate(-ViewCenterX, -ViewCenterY, -ViewCenterZ);
        }

        /// <summary>
        /// Passing Row0.X by reference lets GL fill all 16 contiguous doubles of each matrix.
        /// </summary>
        private void updateMVPMatrices()
        {
            GL.GetDouble(GetPName.ProjectionMatrix, out projMatrix.Row0.X);
            GL.GetDouble(GetPName.ModelviewMatrix, out mvMatrix.Row0.X);

            MVPMatrix = Matrix4d.Mult(MVMatrix, ProjMatrix);
            InverseMVMatrix = MVMatrix.Inverted();
            InverseMVPMatrix = MVPMatrix.Inverted();
        }

        /// <summary>
        /// Copies x, y, width and height from GL and gives the same viewport to the font renderer
        /// when a font exists.
        /// </summary>
        private void setupViewport()
        {
            int[] viewportValues = new int[4];
            GL.GetInteger(GetPName.Viewport, viewportValues);

            viewport.X = viewportValues[0];
            viewport.Y = viewportValues[1];
            viewport.Z = viewportValues[2];
            viewport.W = viewportValues[3];

            if (rendering.Settings.Font != null)
            {
                rendering.Settings.Font.SetCurrentViewport(new QuickFont.Viewport(viewportValues[0], viewportValues[1], viewportValues[2], viewportValues[3]));
            }
        }
  
        /// <summary>
        /// Restores unit zoom, unit frame scale, identity frame matrix and centered scroll, then
        /// refits the limits to the whole model or to the selected entities. The arcball rotation
        /// is not changed.
        /// </summary>
        public void ResetCamera(bool zoomToSelected = false)
        {
            // pan after reset
            setPan(0.0f, 0.0f, 0.0f);

            // zoom after reset
            setZoom(1.0f, 1.0f, 1.0f);

            // zoomInFrame scale after reset
            ZoomInFrameScale = 1.0;

            // zoomInFrame matrix after reset
            zoomInFrameMatrix = Matrix4d.Identity;

            // Scroll positions after reset
            HorizontalScrollPosition = 50;
            VerticalScrollPosition = 50;

            resetZoomInFrameMatrix = true;

            // compute limits

            if (!zoomToSelected)
            {
                // Recomputes the model box only when DataCenter flags it as stale.
                if (DataCenter.Instance.NeedToUpdateBoundingBox)
                {
                    DataCenter.Instance.UpdateBoundingBox();
                }
                limits = DataCenter.Instance.BoundingBox;
            }
            else
            {
                limits = DataCenter.Instance.GetBoundingBoxOfSelectedEntities();

                // A selection with zero size is padded by the default box. If that box spans -1 to
                // 1, a selection at (5,5,5) becomes the box from (4,4,4) to (6,6,6).
                if (limits.Size.IsZero)
                {
                    limits.Min = limits.Min + DataCenter.Instance.DefaultBoundingBox.Min;
                    limits.Max = limits.Max + DataCenter.Instance.DefaultBoundingBox.Max;
                }
            }

            // Raised after the new limits are in place, so handlers see the refitted view.
            ResetCameraWasDone?.Invoke();
        }

        /// <summary>
        /// Resets to the full model and requests a redraw with the flags (false, true).
        /// </summary>
        public void ZoomToFit()
        {
            ResetCamera();
            rendering.PreScene.InvokeRedraw(false, true);
        }

        public void ZoomToFitSelectedEntities()
        {
            ResetCamera(true);
            rendering.PreScene.InvokeRedraw(false, true);
        }

        /// <summary>
        /// Stores both corners for setupProjection to read on the next render. Setting
        /// rendering.Mode triggers that render's picking or zoom behavior.
        /// </summary>
        public void SelectArea(RenderingMode mode, Point p1, Point p2)
        {
            SelectionManager.Instance.PointClick1 = p1;
            SelectionManager.Instance.PointClick2 = p2;

            // Only Render zooms into the frame. The other modes use the frame only for picking on
            // the next render.
            if (mode == RenderingMode.Render)
            {
                is_zoom_in_frame = true;
            }
            else
            {
                is_zoom_in_frame = false;
            }

            rendering.Mode = mode;
        }

        /// <summary>
        /// Converts a pixel drag into scroll units based on the smaller screen side and the current
        /// frame scale. The subtraction moves positions opposite to the delta. At 800x600 with
        /// scale 0.25, a 120-pixel drag changes the position by 5.
        /// </summary>
        public void ScrollView(int deltaX, int deltaY, int screenWidth, int screenHeight)
        {
            // Clamped to 1 so a collapsed screen does not divide by zero.
            double minDimension = Math.Max(1, Math.Min(screenWidth, screenHeight));
            double maxScale = Math.Max(isopar_scale_x, Math.Max(isopar_scale_y, isopar_scale_z));
            double scaleScroll = 100 / minDimension * (ZoomInFrameScale / maxScale);

            HorizontalScrollPosition -= deltaX * scaleScroll;
            VerticalScrollPosition -= deltaY * scaleScroll;
        }

        private void setPan(float x, float y, float z)
        {

            isopar_pan_x = x;
            isopar_pan_y = y;
            isopar_pan_z = z;
        }

        private void setZoom(float x, float y, float z)
        {
            isopar_scale_x = x;
            isopar_scale_y = y;
            isopar_scale_z = z;
        }

        private void fillMatrixWithArray(Matrix4d matrix, double[] array)
        {
            if (array.Length != 16)
            {
                matrix = Matrix4d.Identity;
                return;
            }

            for (int j = 0; j < 16; j++)
            {
                int row = j / 4;
                int col = j % 4;

                matrix[row, col] = array[j];
            }

        }

        /// <summary>
        /// Restores rotation, scroll, frame scale, frame matrix and working plane, then redraws.
        /// Limits and isopar scales are not part of the record.
        /// </summary>
        public void ApplyUndoRedoRecord(ModelViewUndoRedoRecord record)
        {
            arcBall.SetRotationMatrix(record.RotationMatrix);

            HorizontalScrollPosition = record.HorizontalScrollPosition;
            VerticalScrollPosition = record.VerticalScrollPosition;

            ZoomInFrameScale = record.ZoomInFrameScale;
            zoomInFrameMatrix = GenericDeepCopy<Matrix4d>.DeepCopy(record.ZoomInFrameMatrix);

            rendering.Settings.WorkingPlane = record.WorkingPlane;

            rendering.PreScene.InvokeRedraw(false, false);
        }

        public void Undo()
        {
            undoRedoStack.UndoLast();
        }

        public void Redo()
        {
            undoRedoStack.RedoLast();
        }

        public bool CanUndo()
        {
            return undoRedoStack.CanUndo();
        }

        public bool CanRedo()
        {
            return undoRedoStack.CanRedo();
        }

        public void ClearUndoRedo()
        {
            undoRedoStack.Clear();
        }

        /// <summary>
        /// Snapshots the current view onto the undo side of the stack.
        /// </summary>
        public void SendUndo()
        {
            ModelViewUndoRedoRecord record = createUndoRedoRecord();
            undoRedoStack.AddUndo(record);
        }

        public void SendRedo()
        {
            ModelViewUndoRedoRecord record = createUndoRedoRecord();

            undoRedoStack.AddRedo(record);
        }

        /// <summary>
        /// Reads the working plane from PreScene.Settings, while ApplyUndoRedoRecord writes it back
        /// to rendering.Settings.
        /// </summary>
        private ModelViewUndoRedoRecord createUndoRedoRecord()
        {
            float[] rotationMatrix = GenericDeepCopy<float[]>.DeepCopy(arcBall.GetRotationMatrixInArray());
            WorkingPlane.GridPlane workingPlane = new WorkingPlane.GridPlane(rendering.PreScene.Settings.WorkingPlane);

            return new ModelViewUndoRedoRecord(rotationMatrix, ZoomInFrameScale, GenericDeepCopy<Matrix4d>.DeepCopy(ZoomInFrameMatrix), HorizontalScrollPosition, VerticalScrollPosition, workingPlane);
        }

        /// <summary>
        /// Numbers are written in invariant culture. Limits are written only when they differ from
        /// the default box, so reading the file back keeps the default box otherwise.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Camera");
            writer.WriteAttributeString("RotationMatrix", arcBall.SerializeToString());
            writer.WriteAttributeString("ZoomInFrameMatrix", ConvertHelper.ToStringSeparatedBySemicolon(zoomInFrameMatrix.ToArray()));
            writer.WriteAttributeString("ZoomInFrameScale", ZoomInFrameScale.ToInvariantString());
            writer.WriteAttributeString("HorizontalScrollPosition", HorizontalScrollPosition.ToInvariantString());
            writer.WriteAttributeString("VerticalScrollPosition", VerticalScrollPosition.ToInvariantString());
            if (limits.Min != DataCenter.Instance.DefaultBoundingBox.Min || limits.Max != DataCenter.Instance.DefaultBoundingBox.Max)
            {
                writer.WriteAttributeString("LimitsMin", new double[] { limits.Min.X, limits.Min.Y, limits.Min.Z }.ToStringSeparatedByComma());
                writer.WriteAttributeString("LimitsMax", new double[] { limits.Max.X, limits.Max.Y, limits.Max.Z }.ToStringSeparatedByComma());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Every attribute is optional, and a missing or unparsable one leaves the current value in
        /// place. A limits array without exactly three values is reported and skipped.
        /// </summary>
        public void DeserializeFrom(XElement sceneElement)
        {
            XAttribute attribute;

            XElement cameraElement = sceneElement.Element("Camera");
            if (cameraElement != null)
            {
                attribute = cameraElement.Attribute("RotationMatrix");
                if (attribute != null)
                {
                    arcBall.DeserializeFromString(attribute.Value);
                }

                attribute = cameraElement.Attribute("ZoomInFrameMatrix");
                if (attribute != null)
                {
                    PostProcessScene.DeserializeZoomInFrameMatrixFromString(attribute.Value, out double[] m);
                    // Reads the 16 parsed values row by row into the matrix.
                    zoomInFrameMatrix = new Matrix4d(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
                }

                attribute = cameraElement.Attribute("ZoomInFrameScale");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out double d))
                {
                    ZoomInFrameScale = d;
                }

                attribute = cameraElement.Attribute("HorizontalScrollPosition");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out d))
                {
                    HorizontalScrollPosition = d;
                }

                attribute = cameraElement.Attribute("VerticalScrollPosition");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out d))
                {
                    VerticalScrollPosition = d;
                }

                attribute = cameraElement.Attribute("LimitsMin");
                if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out double[] array))
                {
                    if (array.Length != 3)
                    {
                        RegularMessages.ErrorWrongNumberOfParameters("LimitsMin", array.Length, 3);
                    }
                    else
                    {
                        limits.Min = new CcPoint3d(array[0], array[1], array[2]);
                    }
                }

                attribute = cameraElement.Attribute("LimitsMax");
                if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out array))
                {
                    if (array.Length != 3)
                    {
                        RegularMessages.ErrorWrongNumberOfParameters("LimitsMax", array.Length, 3);
                    }
                    else
                    {
                        limits.Max = new CcPoint3d(array[0], array[1], array[2]);
                    }
                }

                // Clearing the reset flag makes later framed zooms compose with the loaded matrix
                // instead of replacing it.
                resetZoomInFrameMatrix = false;
                rendering.Settings.NeedToSetArcBallProjection = false;
            }
        }
    }
}
