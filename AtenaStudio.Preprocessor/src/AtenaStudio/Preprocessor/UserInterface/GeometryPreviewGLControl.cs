/*
 * Adds nothing of its own to the OpenGL dialog control; the beam preview derives from it.
 */
namespace AtenaStudio.Preprocessor.UserInterface
{
    public class GeometryPreviewGLControl:DialogGLControl
    {
        public GeometryPreviewGLControl() { }
    }
}
