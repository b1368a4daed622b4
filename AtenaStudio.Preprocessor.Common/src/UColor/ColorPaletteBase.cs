using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.UColor
{
    /// <summary>
    /// Base of the fixed colour palettes: a named list of colours, filled by the constructor of
    /// each palette in display order.
    /// </summary>
    public abstract class ColorPaletteBase : List<Color3>
    {
        /// <summary>
        /// The palette's title, copied into ColorTable.PaletteName when the palette is loaded.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Short description of the palette.
        /// </summary>
        public string Description { get; protected set; }
    }
}
