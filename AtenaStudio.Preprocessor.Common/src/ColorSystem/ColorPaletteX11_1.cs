/*
 * Builds one named palette of 78 named colors by setting Name and Description and then adding each
 * Color3 through the base class in a fixed sequence. ColorTable.LoadPalette creates a new instance
 * when ColorPalette.X11_1 is chosen, copies its Name into ColorTable.PaletteName and numbers the
 * colors, in the order the palette enumerates them, from ColorIndex.PaletteMin upward, storing
 * each Color3 in C3 and its Color4 in C4 under the same key. ColorTable keeps no reference to the
 * instance afterwards, only those table entries.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem {
    /// <summary>
    /// The class defines the "X11 Variant 1" color palette (lighter)
    /// </summary>
    public sealed class ColorPaletteX11_1 : ColorPaletteBase {

        /// <summary>
        /// The constructor
        /// </summary>
        public ColorPaletteX11_1( ) {
            // LoadPalette reads Name right after construction to fill ColorTable.PaletteName, so
            // it has to be set here in the constructor; ClearPalette and ClearAll later reset that
            // name to null.
            this.Name = "X11 Variant 1";
            this.Description = "The variant of standard X11 colors with 100% brightness.";
            // Each entry pairs an integer color value with a display name; the same families
            // appear in the same sequence in the Variant 2 and Variant 3 palettes, so one position
            // holds one family in all three.
            this.Add( new Color3( 16758213, "Pink 1" ) );
            this.Add( new Color3( 16756409, "LightPink 1" ) );
            this.Add( new Color3( 16740020, "HotPink 1" ) );
            this.Add( new Color3( 16745131, "PaleVioletRed 1" ) );
            this.Add( new Color3( 16716947, "DeepPink" ) );
            this.Add( new Color3( 16727702, "VioletRed 1" ) );
            this.Add( new Color3( 16769535, "Thistle 1" ) );
            this.Add( new Color3( 16759807, "Plum 1" ) );
            this.Add( new Color3( 16745466, "Orchid 1" ) );
            this.Add( new Color3( 16711935, "Magenta" ) );
            this.Add( new Color3( 14706431, "MediumOrchid 1" ) );
            this.Add( new Color3( 12533503, "DarkOrchid 1" ) );
            this.Add( new Color3( 10170623, "Purple 1" ) );
            this.Add( new Color3( 11240191, "MediumPurple 1" ) );
            this.Add( new Color3( 8613887, "SlateBlue 1" ) );
            this.Add( new Color3( 16752762, "LightSalmon" ) );
            this.Add( new Color3( 16747625, "Salmon 1" ) );
            this.Add( new Color3( 16738922, "IndianRed 1" ) );
            // Worked example: Red is the nineteenth entry, so after LoadPalette it sits at key
            // ColorIndex.PaletteMin + 18 in C3 and C4, the same key that Red 2 and Red 3 take when
            // the other variants are loaded.
            this.Add( new Color3( 16711680, "Red" ) );
            this.Add( new Color3( 16724016, "FireBrick 1" ) );
            this.Add( new Color3( 16753920, "Orange" ) );
            this.Add( new Color3( 16744192, "DarkOrange 1" ) );
            this.Add( new Color3( 16740950, "Coral 1" ) );
            this.Add( new Color3( 16737095, "Tomato" ) );
            this.Add( new Color3( 16729344, "OrangeRed" ) );
            this.Add( new Color3( 16766720, "Gold" ) );
            this.Add( new Color3( 16776960, "Yellow" ) );
            this.Add( new Color3( 16777184, "LightYellow" ) );
            this.Add( new Color3( 16775885, "LemonChiffon" ) );
            this.Add( new Color3( 16772235, "LightGoldenRod 1" ) );
            this.Add( new Color3( 16767673, "PeachPuff" ) );
            this.Add( new Color3( 16774799, "Khaki 1" ) );
            // Some names in this list, such as Chartreuse, Cyan and Blue, carry no variant number;
            // names are labels only, since LoadPalette keys entries by position.
            this.Add( new Color3( 8388352, "Chartreuse" ) );
            this.Add( new Color3( 10157978, "PaleGreen 1" ) );
            this.Add( new Color3( 65407, "SpringGreen" ) );
            this.Add( new Color3( 5570463, "SeaGreen 1" ) );
            this.Add( new Color3( 65280, "Green 1" ) );
            this.Add( new Color3( 12648254, "OliveDrab 1" ) );
            this.Add( new Color3( 13303664, "DarkOliveGreen 1" ) );
            this.Add( new Color3( 12713921, "DarkSeaGreen 1" ) );
            this.Add( new Color3( 65535, "Cyan" ) );
            this.Add( new Color3( 14745599, "LightCyan" ) );
            this.Add( new Color3( 12320767, "PaleTurquoise 1" ) );
            this.Add( new Color3( 8388564, "Aquamarine" ) );
            this.Add( new Color3( 62975, "Turquoise 1" ) );
            this.Add( new Color3( 10024447, "CadetBlue 1" ) );
            this.Add( new Color3( 6535423, "SteelBlue 1" ) );
            this.Add( new Color3( 13296127, "LightSteelBlue 1" ) );
            this.Add( new Color3( 12578815, "LightBlue 1" ) );
            this.Add( new Color3( 11592447, "LightSkyBlue 1" ) );
            this.Add( new Color3( 8900351, "SkyBlue 1" ) );
            this.Add( new Color3( 49151, "DeepSkyBlue" ) );
            this.Add( new Color3( 2003199, "DodgerBlue" ) );
            this.Add( new Color3( 4749055, "RoyalBlue 1" ) );
            this.Add( new Color3( 255, "Blue" ) );
            this.Add( new Color3( 16775388, "Cornsilk" ) );
            this.Add( new Color3( 16770244, "Bisque" ) );
            this.Add( new Color3( 16768685, "NavajoWhite" ) );
            this.Add( new Color3( 16771002, "Wheat 1" ) );
            this.Add( new Color3( 16765851, "BurlyWood 1" ) );
            this.Add( new Color3( 16753999, "Tan 1" ) );
            this.Add( new Color3( 16761281, "RosyBrown 1" ) );
            this.Add( new Color3( 16761125, "GoldenRod 1" ) );
            this.Add( new Color3( 16759055, "DarkGoldenRod 1" ) );
            this.Add( new Color3( 16744228, "Chocolate 1" ) );
            this.Add( new Color3( 16745031, "Sienna 1" ) );
            this.Add( new Color3( 16728128, "Brown 1" ) );
            this.Add( new Color3( 16725171, "Maroon 1" ) );
            this.Add( new Color3( 16775930, "Snow" ) );
            this.Add( new Color3( 15794160, "HoneyDew" ) );
            this.Add( new Color3( 15794175, "Azure" ) );
            this.Add( new Color3( 16774638, "SeaShell" ) );
            this.Add( new Color3( 16777200, "Ivory" ) );
            this.Add( new Color3( 16773083, "AntiqueWhite 1" ) );
            this.Add( new Color3( 16773365, "LavenderBlush" ) );
            this.Add( new Color3( 16770273, "MistyRose" ) );
            this.Add( new Color3( 13034239, "SlateGray 1" ) );
            // Last of the 78 entries, so a loaded palette fills keys PaletteMin through PaletteMin
            // + 77 and PaletteColorsCount returns 78; appending here keeps earlier keys, while
            // inserting or removing above shifts every later color to another key.
            this.Add( new Color3( 9961471, "DarkSlateGray 1" ) );
        }
    }
}
