/*
 * Builds the X11 named-colour palette inside one constructor. After the base constructor runs,
 * Name and Description are assigned and 140 Add calls supply Color3 entries made from an integer
 * value and a name. There are no other members or state, so the palette's content and order are
 * exactly these calls, repeated for every new instance. Names here are single CamelCase words
 * without spaces, unlike the spaced names of the two Crayola palettes, and some pairs of names
 * share one value.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// Sealed and constructor-only, so the palette changes only by editing the Add calls below.
    /// </summary>
    public sealed class ColorPaletteX11 : ColorPaletteBase
    {
        /// <summary>
        /// base() completes before this body, so the Name and Description set here take the place
        /// of any values the base assigned.
        /// </summary>
        public ColorPaletteX11() : base()
        {
            // This label distinguishes the palette from the two Crayola palettes that also derive
            // from ColorPaletteBase.
            Name = "X11 Standard";
            Description = "The Massachusetts Intitute of Technology (MIT) color standard. Windows standard color palette.";
            // Every Add here is written with an explicit this., which calls the same inherited Add
            // that the Crayola palettes call without it.
            this.Add(new Color3(16761035, "Pink"));
            this.Add(new Color3(16758465, "LightPink"));
            this.Add(new Color3(16738740, "HotPink"));
            this.Add(new Color3(14381203, "PaleVioletRed"));
            this.Add(new Color3(16716947, "DeepPink"));
            this.Add(new Color3(13639824, "VioletRed"));
            this.Add(new Color3(13047173, "MediumVioletRed"));
            // Lavender is 15132410 here, while ColorPaletteCrayolaStd has Lavender (I) and
            // Lavender (II) with other values, so the same base name does not mean the same value
            // across palettes.
            this.Add(new Color3(15132410, "Lavender"));
            // Thistle here, and Plum and Orchid on the next lines, also exist in
            // ColorPaletteCrayolaStd, each with a different integer there.
            this.Add(new Color3(14204888, "Thistle"));
            this.Add(new Color3(14524637, "Plum"));
            this.Add(new Color3(14315734, "Orchid"));
            this.Add(new Color3(15631086, "Violet"));
            // Fuchsia and Magenta on the next line both pass 16711935, giving two entries with one
            // value that only their names tell apart.
            this.Add(new Color3(16711935, "Fuchsia"));
            this.Add(new Color3(16711935, "Magenta"));
            this.Add(new Color3(12211667, "MediumOrchid"));
            this.Add(new Color3(10040012, "DarkOrchid"));
            this.Add(new Color3(9699539, "DarkViolet"));
            this.Add(new Color3(9055202, "BlueViolet"));
            this.Add(new Color3(9109643, "DarkMagenta"));
            this.Add(new Color3(8388736, "Purple"));
            this.Add(new Color3(9662683, "MediumPurple"));
            this.Add(new Color3(8087790, "MediumSlateBlue"));
            this.Add(new Color3(6970061, "SlateBlue"));
            this.Add(new Color3(4734347, "DarkSlateBlue"));
            this.Add(new Color3(6697881, "RebeccaPurple"));
            this.Add(new Color3(4915330, "Indigo"));
            this.Add(new Color3(16752762, "LightSalmon"));
            this.Add(new Color3(16416882, "Salmon"));
            this.Add(new Color3(15308410, "DarkSalmon"));
            this.Add(new Color3(15761536, "LightCoral"));
            this.Add(new Color3(13458524, "IndianRed"));
            this.Add(new Color3(14423100, "Crimson"));
            this.Add(new Color3(16711680, "Red"));
            this.Add(new Color3(11674146, "FireBrick"));
            this.Add(new Color3(9109504, "DarkRed"));
            // Orange is 16753920 here but 16746547 in ColorPaletteCrayolaStd, so a lookup by the
            // name Orange yields a different value depending on which palette is searched.
            this.Add(new Color3(16753920, "Orange"));
            this.Add(new Color3(16747520, "DarkOrange"));
            this.Add(new Color3(16744272, "Coral"));
            this.Add(new Color3(16737095, "Tomato"));
            this.Add(new Color3(16729344, "OrangeRed"));
            this.Add(new Color3(16766720, "Gold"));
            this.Add(new Color3(16776960, "Yellow"));
            this.Add(new Color3(16777184, "LightYellow"));
            this.Add(new Color3(16775885, "LemonChiffon"));
            this.Add(new Color3(16448210, "LightGoldenRodYellow"));
            this.Add(new Color3(16773077, "PapayaWhip"));
            this.Add(new Color3(16770229, "Moccasin"));
            this.Add(new Color3(16767673, "PeachPuff"));
            this.Add(new Color3(15657130, "PaleGoldenRod"));
            this.Add(new Color3(15787660, "Khaki"));
            this.Add(new Color3(12433259, "DarkKhaki"));
            this.Add(new Color3(11403055, "GreenYellow"));
            this.Add(new Color3(8388352, "Chartreuse"));
            this.Add(new Color3(8190976, "LawnGreen"));
            // Lime is 65280 here, while ColorPaletteCrayolaSpec adds Lime as 11727618, another
            // name whose value depends on the palette.
            this.Add(new Color3(65280, "Lime"));
            this.Add(new Color3(3329330, "LimeGreen"));
            this.Add(new Color3(10025880, "PaleGreen"));
            this.Add(new Color3(9498256, "LightGreen"));
            this.Add(new Color3(64154, "MediumSpringGreen"));
            this.Add(new Color3(65407, "SpringGreen"));
            this.Add(new Color3(3978097, "MediumSeaGreen"));
            this.Add(new Color3(3050327, "SeaGreen"));
            this.Add(new Color3(2263842, "ForestGreen"));
            this.Add(new Color3(32768, "Green"));
            this.Add(new Color3(25600, "DarkGreen"));
            this.Add(new Color3(10145074, "YellowGreen"));
            this.Add(new Color3(7048739, "OliveDrab"));
            this.Add(new Color3(5597999, "DarkOliveGreen"));
            this.Add(new Color3(6737322, "MediumAquaMarine"));
            this.Add(new Color3(9419919, "DarkSeaGreen"));
            this.Add(new Color3(2142890, "LightSeaGreen"));
            this.Add(new Color3(35723, "DarkCyan"));
            // Teal's 32896 equals Teal Blue in ColorPaletteCrayolaStd, so this value appears in
            // both palettes under different names.
            this.Add(new Color3(32896, "Teal"));
            // Aqua and Cyan on the next line share 65535, another same-value pair like Fuchsia and
            // Magenta.
            this.Add(new Color3(65535, "Aqua"));
            this.Add(new Color3(65535, "Cyan"));
            this.Add(new Color3(14745599, "LightCyan"));
            this.Add(new Color3(11529966, "PaleTurquoise"));
            this.Add(new Color3(8388564, "Aquamarine"));
            this.Add(new Color3(4251856, "Turquoise"));
            this.Add(new Color3(4772300, "MediumTurquoise"));
            this.Add(new Color3(52945, "DarkTurquoise"));
            this.Add(new Color3(6266528, "CadetBlue"));
            this.Add(new Color3(4620980, "SteelBlue"));
            this.Add(new Color3(11584734, "LightSteelBlue"));
            this.Add(new Color3(11393254, "LightBlue"));
            this.Add(new Color3(11591910, "PowderBlue"));
            this.Add(new Color3(8900346, "LightSkyBlue"));
            this.Add(new Color3(8900331, "SkyBlue"));
            this.Add(new Color3(6591981, "CornflowerBlue"));
            this.Add(new Color3(49151, "DeepSkyBlue"));
            this.Add(new Color3(2003199, "DodgerBlue"));
            this.Add(new Color3(4286945, "RoyalBlue"));
            this.Add(new Color3(255, "Blue"));
            this.Add(new Color3(205, "MediumBlue"));
            this.Add(new Color3(139, "DarkBlue"));
            this.Add(new Color3(128, "Navy"));
            this.Add(new Color3(1644912, "MidnightBlue"));
            this.Add(new Color3(16775388, "Cornsilk"));
            this.Add(new Color3(16772045, "BlanchedAlmond"));
            this.Add(new Color3(16770244, "Bisque"));
            this.Add(new Color3(16768685, "NavajoWhite"));
            this.Add(new Color3(16113331, "Wheat"));
            this.Add(new Color3(14596231, "BurlyWood"));
            this.Add(new Color3(13808780, "Tan"));
            this.Add(new Color3(12357519, "RosyBrown"));
            this.Add(new Color3(16032864, "SandyBrown"));
            this.Add(new Color3(14329120, "GoldenRod"));
            this.Add(new Color3(12092939, "DarkGoldenRod"));
            this.Add(new Color3(13468991, "Peru"));
            this.Add(new Color3(13789470, "Chocolate"));
            this.Add(new Color3(8421376, "Olive"));
            this.Add(new Color3(9127187, "SaddleBrown"));
            this.Add(new Color3(10506797, "Sienna"));
            this.Add(new Color3(10824234, "Brown"));
            this.Add(new Color3(8388608, "Maroon"));
            this.Add(new Color3(16775930, "Snow"));
            this.Add(new Color3(15794160, "HoneyDew"));
            this.Add(new Color3(16121850, "MintCream"));
            this.Add(new Color3(15794175, "Azure"));
            this.Add(new Color3(15792383, "AliceBlue"));
            this.Add(new Color3(16316671, "GhostWhite"));
            this.Add(new Color3(16119285, "WhiteSmoke"));
            this.Add(new Color3(16774638, "SeaShell"));
            this.Add(new Color3(16119260, "Beige"));
            this.Add(new Color3(16643558, "OldLace"));
            this.Add(new Color3(16775920, "FloralWhite"));
            this.Add(new Color3(16777200, "Ivory"));
            this.Add(new Color3(16444375, "AntiqueWhite"));
            this.Add(new Color3(16445670, "Linen"));
            this.Add(new Color3(16773365, "LavenderBlush"));
            this.Add(new Color3(16770273, "MistyRose"));
            this.Add(new Color3(14474460, "Gainsboro"));
            this.Add(new Color3(13882323, "LightGray"));
            // Silver is 12632256 here but 13222075 in ColorPaletteCrayolaStd; Gray also differs
            // between the two, with 8421504 here against 9143936 there.
            this.Add(new Color3(12632256, "Silver"));
            this.Add(new Color3(11119017, "DarkGray"));
            this.Add(new Color3(6908265, "DimGray"));
            this.Add(new Color3(8421504, "Gray"));
            this.Add(new Color3(7833753, "LightSlateGray"));
            this.Add(new Color3(7372944, "SlateGray"));
            // Last of the 140 Add calls; the constructor returns once this entry is added.
            this.Add(new Color3(3100495, "DarkSlateGray"));
        }
    }
}
