using OpenTK.Graphics;

namespace AtenaStudio.Preprocessor.ColorSystem {
    /// <summary>
    /// The class defines the predefined color values
    /// </summary>
    public static class SpecialColor  {

        /// <summary>
        /// Gets the color of the X-axis (Red)
        /// </summary>
        public static readonly Color4 AxisX = Color4.Red;

        /// <summary>
        /// Gets the color of the Y-axis (Green)
        /// </summary>
        public static readonly Color4 AxisY = Color4.Green;

        /// <summary>
        /// Gets the color of the Z-axis (Blue)
        /// </summary>
        public static readonly Color4 AxisZ = Color4.Blue;
    }
}
