/*
 * Preview control for shell geometry whose Draw clears the color, depth and stencil buffers,
 * applies the model-view transform inside a push/pop pair and presents the frame.
 */
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ShellPreviewGLControl.xaml
    /// </summary>
    public partial class ShellPreviewGLControl : GeometryPreviewGLControl
    {
        public ShellPreviewGLControl() : base()
        {
            InitializeComponent();
        }

        public override void Draw()
        {
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit | ClearBufferMask.StencilBufferBit);

            GL.PushMatrix();
            TransformModelViewMatrix();

            GL.PopMatrix();

            _glControl.SwapBuffers();
        }
    }
}
