/*
 * Builds the fixed Crayola standard palette inside one constructor. The base constructor runs
 * first, Name and Description are assigned, and then 162 Add calls pass Color3 entries made from
 * an integer value and a display name. There are no other members or state, so the palette is
 * exactly this sequence, rebuilt for each instance. Several values here are matched by the scent
 * entries of ColorPaletteCrayolaSpec, and repeated crayon names are kept apart by Roman-numeral
 * suffixes such as (I) and (II).
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// Sealed, with a constructor as its only member, so the list changes only by editing the Add
    /// calls below.
    /// </summary>
    public sealed class ColorPaletteCrayolaStd : ColorPaletteBase
    {
        /// <summary>
        /// base() runs before this body, so the assignments and Add calls below all act on an
        /// initialised ColorPaletteBase and take the place of any Name or Description it set.
        /// </summary>
        public ColorPaletteCrayolaStd() : base()
        {
            // This label is the only thing that distinguishes this palette from "Crayola Special"
            // in ColorPaletteCrayolaSpec, the other Crayola palette.
            Name = "Crayola Standard";
            // Unlike the special palette's description, this text names no sub-groups, so
            // reordering or adding entries here needs no matching change to the string.
            Description = "Crayola standard colors.";
            Add(new Color3(15534655, "Red"));
            Add(new Color3(15534655, "Red"));
            Add(new Color3(12788040, "Maroon"));
            Add(new Color3(16584245, "Scarlet"));
            // 12987714 is also the value of "Earthworm (Brick Red)" in ColorPaletteCrayolaSpec, so
            // changing it here splits that pairing unless the other entry changes too.
            Add(new Color3(12987714, "Brick Red"));
            Add(new Color3(13387595, "English Vermilion"));
            Add(new Color3(13382454, "Madder Lake"));
            Add(new Color3(14756908, "Permanent Geranium Lake"));
            Add(new Color3(14229793, "Maximum Red"));
            Add(new Color3(12144200, "Indian Red"));
            Add(new Color3(16733001, "Orange-Red"));
            Add(new Color3(16665664, "Sunset Orange"));
            Add(new Color3(16674654, "Bittersweet"));
            Add(new Color3(11746084, "Dark Venetian Red"));
            Add(new Color3(13391165, "Venetian Red"));
            Add(new Color3(15102812, "Light Venetian Red"));
            Add(new Color3(16750976, "Vivid Tangerine"));
            Add(new Color3(15044211, "Middle Red"));
            Add(new Color3(16744265, "Burnt Orange"));
            Add(new Color3(16738335, "Red-Orange"));
            // Crayola Orange is 16746547, the same value as Grandma's Perfume in the special
            // palette. ColorPaletteX11 adds its Orange as 16753920, so the same name gives
            // different colours depending on the palette.
            Add(new Color3(16746547, "Orange"));
            Add(new Color3(16759163, "Macaroni and Cheese"));
            Add(new Color3(15511926, "Middle Yellow Red"));
            Add(new Color3(15168000, "Mango Tango"));
            Add(new Color3(16756290, "Yellow-Orange"));
            Add(new Color3(15907401, "Maximum Yellow Red"));
            Add(new Color3(16508850, "Banana Mania"));
            Add(new Color3(15910473, "Maize"));
            Add(new Color3(16307560, "Orange-Yellow"));
            Add(new Color3(16569959, "Goldenrod"));
            Add(new Color3(16701533, "Dandelion"));
            Add(new Color3(16509040, "Yellow"));
            Add(new Color3(15853448, "Green-Yellow"));
            Add(new Color3(16771840, "Middle Yellow"));
            Add(new Color3(11907932, "Olive Green"));
            Add(new Color3(15526845, "Spring Green"));
            Add(new Color3(16448055, "Maximum Yellow"));
            Add(new Color3(16777113, "Canary"));
            Add(new Color3(16777119, "Lemon Yellow"));
            Add(new Color3(14280272, "Maximum Green Yellow"));
            Add(new Color3(11321184, "Middle Green Yellow"));
            Add(new Color3(11526931, "Inchworm"));
            Add(new Color3(12510795, "Light Chrome Green"));
            Add(new Color3(12968314, "Yellow-Green"));
            Add(new Color3(6196273, "Maximum Green"));
            Add(new Color3(8101979, "Asparagus"));
            Add(new Color3(10346643, "Granny Smith Apple"));
            Add(new Color3(6535020, "Fern"));
            Add(new Color3(5082199, "Middle Green"));
            Add(new Color3(3843669, "Green"));
            Add(new Color3(7120508, "Medium Chrome Green"));
            Add(new Color3(6268791, "Forest Green"));
            Add(new Color3(9691064, "Sea Green"));
            Add(new Color3(3394713, "Shamrock"));
            Add(new Color3(1749893, "Mountain Meadow"));
            Add(new Color3(2730887, "Jungle Green"));
            Add(new Color3(52377, "Caribbean Green"));
            Add(new Color3(30046, "Tropical Rain Forest"));
            Add(new Color3(9296332, "Middle Blue Green"));
            Add(new Color3(96367, "Pine Green"));
            Add(new Color3(3194815, "Maximum Blue Green"));
            Add(new Color3(52428, "Robin's Egg Blue"));
            // Teal Blue's 32896 is also the value ColorPaletteX11 uses for Teal, so the two
            // palettes share this integer under different names.
            Add(new Color3(32896, "Teal Blue"));
            Add(new Color3(9427160, "Light Blue"));
            Add(new Color3(9822440, "Aquamarine"));
            Add(new Color3(7133927, "Turquoise Blue"));
            Add(new Color3(2963514, "Outer Space"));
            Add(new Color3(7788522, "Sky Blue"));
            Add(new Color3(8312038, "Middle Blue"));
            Add(new Color3(38327, "Blue-Green"));
            Add(new Color3(40388, "Pacific Blue"));
            Add(new Color3(173267, "Cerulean"));
            Add(new Color3(4697036, "Maximum Blue"));
            // Blue (I) comes here, while Blue (III) at 26367 and Blue (II) at 4550886 come later,
            // so the suffix numbering does not follow list order; the suffix only keeps the three
            // names distinct.
            Add(new Color3(4822992, "Blue (I)"));
            Add(new Color3(3381964, "Cerulean Blue"));
            Add(new Color3(9686250, "Cornflower"));
            Add(new Color3(2656200, "Green-Blue"));
            Add(new Color3(18060, "Midnight Blue"));
            Add(new Color3(26316, "Navy Blue"));
            Add(new Color3(1401021, "Denim"));
            Add(new Color3(26367, "Blue (III)"));
            Add(new Color3(11121347, "Cadet Blue"));
            Add(new Color3(12832230, "Periwinkle"));
            Add(new Color3(4550886, "Blue (II)"));
            Add(new Color3(8030648, "Wild Blue Yonder"));
            Add(new Color3(5204422, "Indigo"));
            Add(new Color3(9277601, "Manatee"));
            Add(new Color3(9212104, "Cobalt Blue"));
            Add(new Color3(7368908, "Celestial Blue"));
            Add(new Color3(10066380, "Blue Bell"));
            Add(new Color3(11316454, "Maximum Blue Purple"));
            Add(new Color3(7761608, "Violet-Blue"));
            Add(new Color3(6575799, "Blue-Violet"));
            Add(new Color3(4138687, "Ultramarine Blue"));
            Add(new Color3(9138878, "Middle Blue Purple"));
            Add(new Color3(6630849, "Purple Heart"));
            Add(new Color3(7028640, "Royal Purple"));
            // Violet (II) comes before Violet (I), which is added further down with 7548524; as
            // with the blues, the numerals keep names unique and say nothing about order.
            Add(new Color3(8608163, "Violet (II)"));
            Add(new Color3(9390003, "Medium Violet"));
            Add(new Color3(13213916, "Wisteria"));
            Add(new Color3(12554188, "Lavender (I)"));
            Add(new Color3(8402832, "Vivid Violet"));
            Add(new Color3(7549824, "Maximum Purple"));
            Add(new Color3(14069469, "Purple Mountains' Majesty"));
            Add(new Color3(12670145, "Fuchsia"));
            Add(new Color3(16545021, "Pink Flamingo"));
            Add(new Color3(7548524, "Violet (I)"));
            Add(new Color3(15099854, "Brilliant Rose"));
            Add(new Color3(14851282, "Orchid"));
            Add(new Color3(9318777, "Plum"));
            Add(new Color3(14249150, "Medium Rose"));
            Add(new Color3(15446231, "Thistle"));
            Add(new Color3(13127835, "Mulberry"));
            Add(new Color3(12268421, "Red-Violet"));
            Add(new Color3(14254773, "Middle Purple"));
            Add(new Color3(10893945, "Maximum Red Purple"));
            Add(new Color3(10816350, "Jazzberry Jam"));
            Add(new Color3(6373457, "Eggplant"));
            Add(new Color3(16143270, "Magenta"));
            Add(new Color3(14299783, "Cerise"));
            Add(new Color3(16724889, "Wild Strawberry"));
            Add(new Color3(16494290, "Lavender (II)"));
            Add(new Color3(16758741, "Cotton Candy"));
            Add(new Color3(16754377, "Carnation Pink"));
            Add(new Color3(16205450, "Violet-Red"));
            Add(new Color3(14879580, "Razzmatazz"));
            Add(new Color3(16635876, "Pig Pink"));
            Add(new Color3(15085163, "Carmine"));
            Add(new Color3(14372985, "Blush"));
            Add(new Color3(16548005, "Tickle Me Pink"));
            Add(new Color3(15765929, "Mauvelous"));
            Add(new Color3(16748964, "Salmon"));
            Add(new Color3(10834771, "Middle Red Purple"));
            Add(new Color3(13251637, "Mahogany"));
            Add(new Color3(16693933, "Melon"));
            Add(new Color3(16229262, "Pink Sherbert"));
            // Burnt Sienna here and Brown on the next line have the same values as the Baseball
            // Mitt and Pet Shop entries in ColorPaletteCrayolaSpec.
            Add(new Color3(15299665, "Burnt Sienna"));
            Add(new Color3(11491646, "Brown"));
            Add(new Color3(10378048, "Sepia"));
            Add(new Color3(8864287, "Fuzzy Wuzzy"));
            Add(new Color3(9596763, "Beaver"));
            Add(new Color3(14591617, "Tumbleweed"));
            // Raw Sienna here and Raw Sienna (I) further down carry different values, 13794630 and
            // 15121500, and their names differ only by that suffix.
            Add(new Color3(13794630, "Raw Sienna"));
            Add(new Color3(6701608, "Van Dyke Brown"));
            Add(new Color3(14260844, "Tan"));
            Add(new Color3(15583663, "Desert Sand"));
            Add(new Color3(16763812, "Peach"));
            Add(new Color3(8410419, "Burnt Umber"));
            Add(new Color3(16635313, "Apricot"));
            Add(new Color3(15653316, "Almond"));
            Add(new Color3(6705715, "Raw Umber"));
            Add(new Color3(8613968, "Shadow"));
            Add(new Color3(15121500, "Raw Sienna (I)"));
            Add(new Color3(14276303, "Timberwolf"));
            // Gold (I) and Gold (II) on the next line are separate entries with different
            // integers, told apart only by the numeral.
            Add(new Color3(9605742, "Gold (I)"));
            Add(new Color3(15122058, "Gold (II)"));
            Add(new Color3(13222075, "Silver"));
            Add(new Color3(14322279, "Copper"));
            Add(new Color3(13142629, "Antique Brass"));
            Add(new Color3(7563874, "Charcoal Gray"));
            Add(new Color3(9143936, "Gray"));
            // Final entry; the constructor has made 162 Add calls by the time it returns.
            Add(new Color3(13158605, "Blue-Gray"));
        }
    }
}
