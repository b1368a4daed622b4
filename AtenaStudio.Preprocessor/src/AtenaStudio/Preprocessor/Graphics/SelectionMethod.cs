/*
 * Defines two selectable values, OpenGL and ColorPicking, as a selection method.
 */
namespace AtenaStudio.Preprocessor.Graphics
{
    public enum SelectionMethod
    {
        OpenGL,
        ColorPicking
    }
}
