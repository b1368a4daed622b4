/*
 * Defines the Variant 3 member of the X11 palette family as a name, a description and 78 named
 * colors, each added through the base class in a set sequence. ColorTable.LoadPalette builds a
 * fresh instance when ColorPalette.X11_3 is chosen, after ClearPalette has dropped the previous
 * palette's keys, then copies the name and numbers the colors upward from ColorIndex.PaletteMin
 * into C3 and C4. Custom colors added through ColorTable.AddCustomColor use their own counter,
 * CustomNextIndex, which ClearPalette does not reset.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem {
    /// <summary>
    /// The class defines the "X11 Variant 3" color palette (darker)
    /// </summary>
    public sealed class ColorPaletteX11_3 : ColorPaletteBase {

        /// <summary>
        /// The constructor
        /// </summary>
        public ColorPaletteX11_3( ) {
            // The description is plain data: LoadPalette copies Name into ColorTable.PaletteName
            // and leaves Description unread.
            this.Name = "X11 Variant 3";
            this.Description = "The variant of standard X11 colors with 80% brightness.";
            // Keeping this sequence aligned with Variant 1 and Variant 2 lets one palette key name
            // the same color family whichever X11 variant is loaded.
            this.Add( new Color3( 13472158, "Pink 3" ) );
            this.Add( new Color3( 13470869, "LightPink 3" ) );
            this.Add( new Color3( 13459600, "HotPink 3" ) );
            this.Add( new Color3( 13461641, "PaleVioletRed 3" ) );
            this.Add( new Color3( 13439094, "DeepPink 3" ) );
            this.Add( new Color3( 13447800, "VioletRed 3" ) );
            this.Add( new Color3( 13481421, "Thistle 3" ) );
            this.Add( new Color3( 13473485, "Plum 3" ) );
            this.Add( new Color3( 13461961, "Orchid 3" ) );
            this.Add( new Color3( 13435085, "Magenta 3" ) );
            this.Add( new Color3( 11817677, "MediumOrchid 3" ) );
            this.Add( new Color3( 10105549, "DarkOrchid 3" ) );
            this.Add( new Color3( 8201933, "Purple 3" ) );
            this.Add( new Color3( 9005261, "MediumPurple 3" ) );
            this.Add( new Color3( 6904269, "SlateBlue 3" ) );
            this.Add( new Color3( 13468002, "LightSalmon 3" ) );
            this.Add( new Color3( 13463636, "Salmon 3" ) );
            this.Add( new Color3( 13456725, "IndianRed 3" ) );
            this.Add( new Color3( 13434880, "Red 3" ) );
            this.Add( new Color3( 13444646, "FireBrick 3" ) );
            this.Add( new Color3( 13468928, "Orange 3" ) );
            this.Add( new Color3( 13460992, "DarkOrange 3" ) );
            this.Add( new Color3( 13458245, "Coral 3" ) );
            this.Add( new Color3( 13455161, "Tomato 3" ) );
            this.Add( new Color3( 13448960, "OrangeRed 3" ) );
            this.Add( new Color3( 13479168, "Gold 3" ) );
            this.Add( new Color3( 13487360, "Yellow 3" ) );
            this.Add( new Color3( 13487540, "LightYellow 3" ) );
            this.Add( new Color3( 13486501, "LemonChiffon 3" ) );
            this.Add( new Color3( 13483632, "LightGoldenRod 3" ) );
            this.Add( new Color3( 13479829, "PeachPuff 3" ) );
            this.Add( new Color3( 13485683, "Khaki 3" ) );
            this.Add( new Color3( 6737152, "Chartreuse 3" ) );
            this.Add( new Color3( 8179068, "PaleGreen 3" ) );
            this.Add( new Color3( 52582, "SpringGreen 3" ) );
            this.Add( new Color3( 4443520, "SeaGreen 3" ) );
            // Worked example: Green 3 is the thirty-seventh entry, so it is stored at PaletteMin +
            // 36, the key held by Green 1 and Green 2 in the other two variants.
            this.Add( new Color3( 52480, "Green 3" ) );
            this.Add( new Color3( 10145074, "OliveDrab 3" ) );
            this.Add( new Color3( 10669402, "DarkOliveGreen 3" ) );
            this.Add( new Color3( 10210715, "DarkSeaGreen 3" ) );
            this.Add( new Color3( 52685, "Cyan 3" ) );
            this.Add( new Color3( 11849165, "LightCyan 3" ) );
            this.Add( new Color3( 9883085, "PaleTurquoise 3" ) );
            this.Add( new Color3( 6737322, "Aquamarine 3" ) );
            this.Add( new Color3( 50637, "Turquoise 3" ) );
            this.Add( new Color3( 8046029, "CadetBlue 3" ) );
            this.Add( new Color3( 5215437, "SteelBlue 3" ) );
            this.Add( new Color3( 10663373, "LightSteelBlue 3" ) );
            this.Add( new Color3( 10141901, "LightBlue 3" ) );
            this.Add( new Color3( 9287373, "LightSkyBlue 3" ) );
            this.Add( new Color3( 7120589, "SkyBlue 3" ) );
            this.Add( new Color3( 39629, "DeepSkyBlue 3" ) );
            this.Add( new Color3( 1602765, "DodgerBlue 3" ) );
            this.Add( new Color3( 3825613, "RoyalBlue 3" ) );
            // The integer given to each Color3 is passed through as written; LoadPalette later
            // stores both the Color3 and its Color4 form, so one entry yields two table values
            // under one key.
            this.Add( new Color3( 205, "Blue 3" ) );
            this.Add( new Color3( 13486257, "Cornsilk 3" ) );
            this.Add( new Color3( 13481886, "Bisque 3" ) );
            this.Add( new Color3( 13480843, "NavajoWhite 3" ) );
            this.Add( new Color3( 13482646, "Wheat 3" ) );
            this.Add( new Color3( 13478525, "BurlyWood 3" ) );
            this.Add( new Color3( 13468991, "Tan 3" ) );
            this.Add( new Color3( 13474715, "RosyBrown 3" ) );
            this.Add( new Color3( 13474589, "GoldenRod 3" ) );
            this.Add( new Color3( 13473036, "DarkGoldenRod 3" ) );
            this.Add( new Color3( 13461021, "Chocolate 3" ) );
            this.Add( new Color3( 13461561, "Sienna 3" ) );
            this.Add( new Color3( 13447987, "Brown 3" ) );
            this.Add( new Color3( 13445520, "Maroon 3" ) );
            this.Add( new Color3( 13486537, "Snow 3" ) );
            this.Add( new Color3( 12701121, "HoneyDew 3" ) );
            this.Add( new Color3( 12701133, "Azure 3" ) );
            this.Add( new Color3( 13485503, "SeaShell 3" ) );
            this.Add( new Color3( 13487553, "Ivory 3" ) );
            this.Add( new Color3( 13484208, "AntiqueWhite 3" ) );
            this.Add( new Color3( 13484485, "LavenderBlush 3" ) );
            this.Add( new Color3( 13481909, "MistyRose 3" ) );
            this.Add( new Color3( 10467021, "SlateGray 3" ) );
            // Final entry of 78, leaving PaletteColorsCount at 78 once loaded; adding or removing
            // a line anywhere above shifts the keys of all following colors and breaks the
            // alignment with the other two variants.
            this.Add( new Color3( 7982541, "DarkSlateGray 3" ) );
        }
    }
}
