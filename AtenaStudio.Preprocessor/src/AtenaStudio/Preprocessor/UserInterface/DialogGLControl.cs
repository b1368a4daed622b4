/*
 * Provides a WPF user control that hosts an OpenTK GLControl inside a WindowsFormsHost and draws
 * flat 2D geometry with the fixed-function pipeline. The host's Initialized handler has to run
 * first: it creates the GL control, makes its context current and hooks Paint. The Loaded handler
 * then sets the viewport, clear colour and alpha blending, and leaves the model-view matrix
 * selected. The first Paint calls the virtual Draw and then unhooks itself. Subclasses fill the
 * shared scale, offset and bounding-box fields, then draw with TransformModelViewMatrix and the
 * polyline helpers.
 */
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class DialogGLControl : UserControl
    {
        protected GLControl _glControl;
        /// <summary>
        /// Uniform scale from model units to GL units, applied to x and y by
        /// TransformModelViewMatrix.
        /// </summary>
        protected float _resizeFactor = 1.0f;
        /// <summary>
        /// Translation applied after scaling, so it is expressed in GL units rather than model
        /// units.
        /// </summary>
        protected Vector3 _offset = new Vector3(0.0f);
        /// <summary>
        /// Bounding box of the shown geometry; subclasses overwrite these defaults before deriving
        /// scale and offset.
        /// </summary>
        protected Vector3 _minPoint = new Vector3(-1.0f,-1.0f,0.0f);
        protected Vector3 _maxPoint = new Vector3(1.0f, 1.0f, 0.0f);
        protected Vector3 _centerPoint = new Vector3(0.0f);
        protected Color4 _xAxisColor = new Color4(255, 32, 32, 255);
        protected Color4 _yAxisColor = new Color4(0, 178, 0, 255);
        protected Color4 _zAxisColor = new Color4(32, 32, 255, 255);
        protected Color4 _backgroundColor = Color4.Black;
        protected Color4 _localAxisColor = Color4.Gold;
        protected Color4 _outlineColor = Color4.DarkCyan;
        /// <summary>
        /// Alpha that replaces the outline colour's alpha for area fills; with the blend function
        /// set on load, 0.65 lets 35% of the background show through.
        /// </summary>
        protected float _fillOpacity = 0.65f;
        protected float _pointSize = 10.0f;
        protected float _standardLineWidth = 1.0f;
        protected float _outlineLineWidth = 3.0f;

        public DialogGLControl()
        {

        }

        protected virtual void WindowsFormsHost_Initialized(object sender, EventArgs e)
        {
            // Requests 32-bit colour, a 24-bit depth buffer and a 2.0 context.
            _glControl = new GLControl(new GraphicsMode(32, 24), 2, 0, 0);
            // Made current here so the GL calls in the Loaded handler go to this control's
            // context.
            _glControl.MakeCurrent();
            _glControl.Paint += GLControl_Paint;
            (sender as System.Windows.Forms.Integration.WindowsFormsHost).Child = _glControl;
        }

        protected virtual void WindowsFormsHost_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The viewport takes the control's size at load time.
            GL.Viewport(0, 0, _glControl.Width, _glControl.Height);
            GL.ClearColor(_backgroundColor);
            GL.Disable(EnableCap.Lighting);
            GL.Enable(EnableCap.Blend);
            // Standard alpha blending, which is what gives _fillOpacity its effect.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // With depth testing off, later drawing simply covers earlier drawing, so draw order
            // decides what is on top.
            GL.Disable(EnableCap.DepthTest);
            // Leaves the model-view matrix selected so that PushMatrix and
            // TransformModelViewMatrix act on it.
            GL.MatrixMode(MatrixMode.Modelview);
        }

        protected virtual void GLControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

            _glControl.MakeCurrent();
            Draw();
            // After the first paint, later Paint events no longer reach Draw through this handler.
            _glControl.Paint -= GLControl_Paint;
        }

        public virtual void Draw()
        {

        }

        protected void TransformModelViewMatrix()
        {
            // A vertex (x, y) ends up at (offset.X + f·x, offset.Y + f·y), and z is scaled to
            // zero. For example, with f = 0.375 and offset (-0.375, 0), the point (1, 0) lands on
            // 0.
            GL.LoadIdentity();
            GL.Translate(_offset);
            GL.Scale(_resizeFactor, _resizeFactor, 0.0);
        }

        /// <summary>
        /// A triangle fan pivots on the first vertex, so the fill matches the outline for convex
        /// shapes such as a circle approximation.
        /// </summary>
        protected void DrawPolylineArea(CcPolyline pLine)
        {

            Color4 tempColor = _outlineColor;
            // Keeps the outline's RGB and swaps in the fill opacity.
            tempColor.A = _fillOpacity;
            GL.Color4(tempColor);
            GL.Begin(PrimitiveType.TriangleFan);
            for (int i = 0; i < pLine.Count; i++)
            {
                GL.Vertex2(pLine[i].X, pLine[i].Y);
            }
            // Repeating the first vertex makes the last triangle reach back to the start of an
            // open polyline.
            if (!pLine.IsClosed)
            {
                GL.Vertex2(pLine[0].X, pLine[0].Y);
            }
            GL.End();
        }

        protected void DrawPolylineOutline(CcPolyline pLine, bool close)
        {
            GL.Color4(_outlineColor);
            GL.LineWidth(_outlineLineWidth);
            GL.Begin(PrimitiveType.LineStrip);
            for (int i = 0; i < pLine.Count; i++)
            {
                GL.Vertex2(pLine[i].X, pLine[i].Y);
            }
            // The start point is added only when closing is requested and the polyline does not
            // already close itself.
            if (close && !pLine.IsClosed)
            {
                GL.Vertex2(pLine[0].X, pLine[0].Y);
            }
            GL.End();
            // Restores the standard width so that later lines, such as axes, are not drawn thick.
            GL.LineWidth(_standardLineWidth);
        }

    }
}
