using System;

namespace AtenaStudio.Preprocessor.UColor
{
    /// <summary>
    /// Index ranges of ColorTable: palette colours are numbered from PaletteMin, custom colours
    /// from CustomMin. The largest palette has fewer than 1000 colours, so the ranges never meet.
    /// </summary>
    public static class ColorIndex
    {
        public const int PaletteMin = 1;
        public const int CustomMin = 1000;
    }
}
