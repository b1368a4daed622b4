/*
 * Shows a beam preview surface on the shared OpenGL dialog control: its Draw clears the colour and
 * depth buffers, sets up the model-view transform inside a push/pop pair with no geometry drawn in
 * between, and swaps buffers so the cleared frame is what appears.
 */
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Windows = System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Logica di interazione per BeamPreviewGLControl.xaml
    /// </summary>
    public partial class BeamPreviewGLControl : GeometryPreviewGLControl
    {
        protected Color4 _backgroundColor = Color4.Aquamarine;
        public BeamPreviewGLControl()
        {
            InitializeComponent();
        }

        public override void Draw()
        {
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.PushMatrix();
            TransformModelViewMatrix();

            GL.PopMatrix();

            _glControl.SwapBuffers();
        }
    }
}
