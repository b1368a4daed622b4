using System.Drawing;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Base of the OpenGL views of both programs (the pre-processor's viewports and the studio's scenes): a
    /// WinForms GL control with a depth and stencil buffer that derived controls draw in <see cref="Draw"/>.
    /// </summary>
    public abstract class OpenGLControl : GLControl
    {
        protected OpenGLControl()
            : base(new GraphicsMode(new ColorFormat(32), 24, 8, 4), 2, 1, GraphicsContextFlags.Default)
        {
        }

        /// <summary>
        /// Draws the scene; the buffers are swapped only when swapBuffers is set.
        /// </summary>
        protected abstract void Draw(bool swapBuffers = true);

        /// <summary>
        /// Sets the GL viewport to the whole control whenever its size changes.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (IsHandleCreated && Context != null)
            {
                MakeCurrent();
                GL.Viewport(0, 0, ClientSize.Width, ClientSize.Height);
            }
        }

        /// <summary>
        /// Draws the scene into the back buffer and returns it as a picture of width x height pixels
        /// (the control's own size when either is not positive).
        /// </summary>
        public Bitmap TakeScreenshot(int width, int height)
        {
            MakeCurrent();
            Draw(false);
            int w = ClientSize.Width, h = ClientSize.Height;
            var bitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
            GL.ReadBuffer(ReadBufferMode.Back);
            GL.ReadPixels(0, 0, w, h, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
            bitmap.UnlockBits(data);
            // OpenGL counts rows from the bottom.
            bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
            if (width <= 0 || height <= 0 || (width == w && height == h))
                return bitmap;
            var scaled = new Bitmap(bitmap, width, height);
            bitmap.Dispose();
            return scaled;
        }

        /// <summary>
        /// Draws a translucent rectangle (in control pixels, origin top left) over the scene, with an outline
        /// of the same colour made opaque.
        /// </summary>
        public static void DrawSelectionRectangle(Rectangle rectangle, Color4 color, int width, int height)
        {
            GL.PushAttrib(AttribMask.AllAttribBits);
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, width, height, 0, -1, 1);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();

            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.Lighting);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            GL.Color4(color);
            GL.Begin(PrimitiveType.Quads);
            GL.Vertex2(rectangle.Left, rectangle.Top);
            GL.Vertex2(rectangle.Right, rectangle.Top);
            GL.Vertex2(rectangle.Right, rectangle.Bottom);
            GL.Vertex2(rectangle.Left, rectangle.Bottom);
            GL.End();

            GL.Color4(color.R, color.G, color.B, 1f);
            GL.Begin(PrimitiveType.LineLoop);
            GL.Vertex2(rectangle.Left, rectangle.Top);
            GL.Vertex2(rectangle.Right, rectangle.Top);
            GL.Vertex2(rectangle.Right, rectangle.Bottom);
            GL.Vertex2(rectangle.Left, rectangle.Bottom);
            GL.End();

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopAttrib();
        }
    }
}
