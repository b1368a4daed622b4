/*
 * Fills a palette object with 78 named colors for the ColorPalette.X11_2 choice of
 * ColorTable.LoadPalette, which constructs it, takes its Name as the current palette name and
 * copies every entry into the shared ColorTable.C3 and C4 dictionaries under consecutive keys. The
 * entry sequence matches Variant 1 and Variant 3 family for family, and each name here ends in 2.
 * The constructor never touches ColorTable itself; its colors reach the table only through that
 * copy.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem {
    /// <summary>
    /// The class defines the "X11 Variant 2" color palette (brigthly darker)
    /// </summary>
    public sealed class ColorPaletteX11_2 : ColorPaletteBase {

        /// <summary>
        /// The constructor
        /// </summary>
        public ColorPaletteX11_2( ) {
            // Description is set next to Name, but LoadPalette reads only Name and the colors, so
            // changing this text has no effect on ColorTable.
            this.Name = "X11 Variant 2";
            this.Description = "The variant of standard X11 colors with 93% brightness.";
            // Position decides where a color lands: the first entry gets key
            // ColorIndex.PaletteMin, the next PaletteMin + 1, and so on, each stored as a Color3
            // in C3 and as its Color4 in C4 under the same key.
            this.Add( new Color3( 15641016, "Pink 2" ) );
            this.Add( new Color3( 15639213, "LightPink 2" ) );
            this.Add( new Color3( 15624871, "HotPink 2" ) );
            this.Add( new Color3( 15628703, "PaleVioletRed 2" ) );
            this.Add( new Color3( 15602313, "DeepPink 2" ) );
            this.Add( new Color3( 15612556, "VioletRed 2" ) );
            this.Add( new Color3( 15651566, "Thistle 2" ) );
            this.Add( new Color3( 15642350, "Plum 2" ) );
            this.Add( new Color3( 15629033, "Orchid 2" ) );
            this.Add( new Color3( 15597806, "Magenta 2" ) );
            this.Add( new Color3( 13721582, "MediumOrchid 2" ) );
            this.Add( new Color3( 11680494, "DarkOrchid 2" ) );
            this.Add( new Color3( 9514222, "Purple 2" ) );
            this.Add( new Color3( 10451438, "MediumPurple 2" ) );
            this.Add( new Color3( 8021998, "SlateBlue 2" ) );
            this.Add( new Color3( 15635826, "LightSalmon 2" ) );
            this.Add( new Color3( 15630946, "Salmon 2" ) );
            this.Add( new Color3( 15623011, "IndianRed 2" ) );
            this.Add( new Color3( 15597568, "Red 2" ) );
            this.Add( new Color3( 15608876, "FireBrick 2" ) );
            this.Add( new Color3( 15636992, "Orange 2" ) );
            this.Add( new Color3( 15627776, "DarkOrange 2" ) );
            this.Add( new Color3( 15624784, "Coral 2" ) );
            this.Add( new Color3( 15621186, "Tomato 2" ) );
            this.Add( new Color3( 15613952, "OrangeRed 2" ) );
            this.Add( new Color3( 15649024, "Gold 2" ) );
            this.Add( new Color3( 15658496, "Yellow 2" ) );
            this.Add( new Color3( 15658705, "LightYellow 2" ) );
            this.Add( new Color3( 15657407, "LemonChiffon 2" ) );
            this.Add( new Color3( 15654018, "LightGoldenRod 2" ) );
            this.Add( new Color3( 15649709, "PeachPuff 2" ) );
            this.Add( new Color3( 15656581, "Khaki 2" ) );
            // Repeated names would not clash in LoadPalette, because its keys come from the
            // running PaletteNextIndex counter and not from the names.
            this.Add( new Color3( 7794176, "Chartreuse 2" ) );
            this.Add( new Color3( 9498256, "PaleGreen 2" ) );
            this.Add( new Color3( 61046, "SpringGreen 2" ) );
            this.Add( new Color3( 5172884, "SeaGreen 2" ) );
            this.Add( new Color3( 60928, "Green 2" ) );
            this.Add( new Color3( 11791930, "OliveDrab 2" ) );
            this.Add( new Color3( 12381800, "DarkOliveGreen 2" ) );
            this.Add( new Color3( 11857588, "DarkSeaGreen 2" ) );
            this.Add( new Color3( 61166, "Cyan 2" ) );
            this.Add( new Color3( 13758190, "LightCyan 2" ) );
            this.Add( new Color3( 11464430, "PaleTurquoise 2" ) );
            this.Add( new Color3( 7794374, "Aquamarine 2" ) );
            this.Add( new Color3( 58862, "Turquoise 2" ) );
            this.Add( new Color3( 9364974, "CadetBlue 2" ) );
            this.Add( new Color3( 6073582, "SteelBlue 2" ) );
            this.Add( new Color3( 12374766, "LightSteelBlue 2" ) );
            this.Add( new Color3( 11722734, "LightBlue 2" ) );
            this.Add( new Color3( 10802158, "LightSkyBlue 2" ) );
            this.Add( new Color3( 8306926, "SkyBlue 2" ) );
            this.Add( new Color3( 45806, "DeepSkyBlue 2" ) );
            this.Add( new Color3( 1869550, "DodgerBlue 2" ) );
            this.Add( new Color3( 4419310, "RoyalBlue 2" ) );
            // Worked example: Blue 2 is the fifty-fifth entry, giving key PaletteMin + 54, the key
            // Blue and Blue 3 take in the other variants; LoadPalette clears the previous
            // palette's keys first, so switching variants replaces the color at that key.
            this.Add( new Color3( 238, "Blue 2" ) );
            this.Add( new Color3( 15657165, "Cornsilk 2" ) );
            this.Add( new Color3( 15652279, "Bisque 2" ) );
            this.Add( new Color3( 15650721, "NavajoWhite 2" ) );
            this.Add( new Color3( 15653038, "Wheat 2" ) );
            this.Add( new Color3( 15648145, "BurlyWood 2" ) );
            this.Add( new Color3( 15637065, "Tan 2" ) );
            this.Add( new Color3( 15643828, "RosyBrown 2" ) );
            this.Add( new Color3( 15643682, "GoldenRod 2" ) );
            this.Add( new Color3( 15641870, "DarkGoldenRod 2" ) );
            this.Add( new Color3( 15627809, "Chocolate 2" ) );
            this.Add( new Color3( 15628610, "Sienna 2" ) );
            this.Add( new Color3( 15612731, "Brown 2" ) );
            this.Add( new Color3( 15610023, "Maroon 2" ) );
            this.Add( new Color3( 15657449, "Snow 2" ) );
            this.Add( new Color3( 14741216, "HoneyDew 2" ) );
            this.Add( new Color3( 14741230, "Azure 2" ) );
            this.Add( new Color3( 15656414, "SeaShell 2" ) );
            this.Add( new Color3( 15658720, "Ivory 2" ) );
            this.Add( new Color3( 15654860, "AntiqueWhite 2" ) );
            this.Add( new Color3( 15655141, "LavenderBlush 2" ) );
            this.Add( new Color3( 15652306, "MistyRose 2" ) );
            this.Add( new Color3( 12178414, "SlateGray 2" ) );
            // After this last entry PaletteNextIndex ends at PaletteMin + 78; ClearPalette later
            // removes exactly the keys from PaletteMin up to that value, so adding or removing
            // entries here changes the range it clears and the keys of every color after the
            // change.
            this.Add( new Color3( 9301742, "DarkSlateGray 2" ) );
        }
    }
}
