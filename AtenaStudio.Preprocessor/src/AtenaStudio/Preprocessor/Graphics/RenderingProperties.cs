/*
 * Holds per-item display settings. An item counts as visible only when both its own flag and its
 * layer's flag are true, and both flags start as true.
 */
using OpenTK.Graphics;

namespace AtenaStudio.Preprocessor.Graphics
{
    public class RenderingProperties
    {
        public RenderingProperties()
        {
            IsItemVisible = true;
            IsLayerVisible = true;
        }

        public bool IsItemVisible;
        public bool IsLayerVisible;

        public float PointSize;
        public float LineWidth;
        public Color4 PointOrLineColor;
        public Color4 FillColor;

        public bool IsVisible => IsItemVisible && IsLayerVisible;
    }
}
