/*
 * Nested Rendering enum naming three ways to spread graphics symbols.
 */
using AtenaStudio.Preprocessor.WorkingPlane;


namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        public enum GraphicsSymbolSpread { Center, AlongLine, CenterWithGuidingLines}
    }
}
