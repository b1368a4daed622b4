/*
 * Builds a fixed palette of Crayola specialty crayon colours inside one constructor. The base
 * constructor runs first, then the name and description are set, then 156 Color3 entries go to the
 * inherited Add method, each made from an integer value and a display name. The class has no other
 * members or state, so the palette is exactly these calls in this order, rebuilt for each new
 * instance. Several entries reuse integer values that ColorPaletteCrayolaStd also adds, which ties
 * the two palettes together by value.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// Sealed, so the list below cannot be extended by subclassing; changing the palette means
    /// editing these Add calls directly.
    /// </summary>
    public sealed class ColorPaletteCrayolaSpec : ColorPaletteBase
    {
        /// <summary>
        /// The explicit base() call runs the parameterless ColorPaletteBase constructor before any
        /// line here, so the Name and Description assigned below replace any values it set, and
        /// every Add runs only after base initialisation has finished.
        /// </summary>
        public ColorPaletteCrayolaSpec() : base()
        {
            // Display label that sets this palette apart from the one named "Crayola Standard" in
            // ColorPaletteCrayolaStd; the two share a vendor but hold different entry lists.
            Name = "Crayola Special";
            // The groups named in this text are the runs of entries that follow; adding or
            // removing a run of Add calls without editing this string leaves the description out
            // of step with the content.
            Description = "Crayola special colors (Fluorescent, Bright, Metalic, Silver, Fragrance, Jewelry Stones, Magic Scent and Scary Scents).";
            Add(new Color3(16725342, "Radical Red"));
            Add(new Color3(16604024, "Wild Watermelon"));
            Add(new Color3(16736311, "Outrageous Orange"));
            Add(new Color3(16750950, "Atomic Tangerine"));
            Add(new Color3(16750899, "Neon Carrot"));
            Add(new Color3(16763955, "Sunglow"));
            // Laser Lemon here and Unmellow Yellow on the next line pass the same integer,
            // 16777062, so the palette holds two entries with one value that differ only by name;
            // anything matching a colour by value alone cannot tell them apart.
            Add(new Color3(16777062, "Laser Lemon"));
            Add(new Color3(16777062, "Unmellow Yellow"));
            Add(new Color3(13434624, "Electric Lime"));
            Add(new Color3(6750054, "Screamin' Green"));
            Add(new Color3(11202769, "Magic Mint"));
            Add(new Color3(5292006, "Blizzard Blue"));
            Add(new Color3(16740095, "Shocking Pink"));
            Add(new Color3(15611090, "Razzle Dazzle Rose"));
            // Hot Magenta and Purple Pizzazz on the next line also share one value, 16711884, so
            // they too are distinguished only by name.
            Add(new Color3(16711884, "Hot Magenta"));
            Add(new Color3(16711884, "Purple Pizzazz"));
            Add(new Color3(16726101, "Sizzling Red"));
            Add(new Color3(16595530, "Red Salsa"));
            Add(new Color3(16469318, "Tart Orange"));
            Add(new Color3(16407357, "Orange Soda"));
            Add(new Color3(16755229, "Bright Yellow"));
            Add(new Color3(16774912, "Yellow Sunshine"));
            Add(new Color3(2725399, "Slimy Green"));
            Add(new Color3(11007026, "Green Lizard"));
            Add(new Color3(2245558, "Denim Blue"));
            Add(new Color3(6139372, "Blue Jeans"));
            Add(new Color3(5850802, "Plump Purple"));
            Add(new Color3(10244534, "Purple Plum"));
            Add(new Color3(11024177, "Sweet Brown"));
            Add(new Color3(11497037, "Brown Sugar"));
            Add(new Color3(1776411, "Eerie Black"));
            Add(new Color3(12562354, "Black Shadows"));
            Add(new Color3(16733296, "Fiery Rose"));
            Add(new Color3(16767744, "Sizzling Sunrise"));
            Add(new Color3(16742912, "Heat Wave"));
            Add(new Color3(16645888, "Lemon Glacier"));
            Add(new Color3(8912682, "Spring Frost"));
            Add(new Color3(18618, "Absolute Zero"));
            Add(new Color3(16711804, "Winter Sky"));
            Add(new Color3(15283879, "Frostbite"));
            Add(new Color3(12870160, "Alloy Orange"));
            Add(new Color3(3037332, "B'dazzled Blue"));
            Add(new Color3(10233154, "Big Dip O' Ruby"));
            Add(new Color3(12537681, "Bittersweet Shimmer"));
            Add(new Color3(10842468, "Blast Off Bronze"));
            Add(new Color3(5784188, "Cyber Grape"));
            Add(new Color3(4875372, "Deep Space Sparkle"));
            Add(new Color3(8746318, "Gold Fusion"));
            Add(new Color3(3248503, "Illuminating Emerald"));
            Add(new Color3(687756, "Metallic Seaweed"));
            Add(new Color3(10255416, "Metallic Sunburst"));
            Add(new Color3(9260677, "Razzmic Berry"));
            Add(new Color3(9425920, "Sheen Green"));
            Add(new Color3(14255765, "Shimmering Blush"));
            Add(new Color3(7697781, "Sonic Silver"));
            // Steel Blue here is 33195, while ColorPaletteX11 adds SteelBlue as 4620980; a colour
            // name identifies a value only within its own palette, not across palettes.
            Add(new Color3(33195, "Steel Blue"));
            Add(new Color3(12818771, "Aztec Gold"));
            Add(new Color3(10582644, "Burnished Brown"));
            Add(new Color3(7183299, "Cerulean Frost"));
            Add(new Color3(13459582, "Cinnamon Satin"));
            Add(new Color3(11366249, "Copper Penny"));
            Add(new Color3(3026312, "Cosmic Cobalt"));
            Add(new Color3(11244211, "Glossy Grape"));
            Add(new Color3(6776679, "Granite Gray"));
            Add(new Color3(7253665, "Green Sheen"));
            Add(new Color3(11442346, "Lilac Luster"));
            Add(new Color3(12301431, "Misty Moss"));
            Add(new Color3(11355001, "Mystic Maroon"));
            Add(new Color3(12019874, "Pearly Purple"));
            Add(new Color3(9152695, "Pewter Blue"));
            Add(new Color3(6136979, "Polished Pine"));
            Add(new Color3(10921638, "Quick Silver"));
            Add(new Color3(10378863, "Rose Dust"));
            Add(new Color3(14298179, "Rusty Red"));
            Add(new Color3(7834533, "Shadow Blue"));
            Add(new Color3(6268792, "Shiny Shamrock"));
            Add(new Color3(6261387, "Steel Teal"));
            Add(new Color3(9522805, "Sugar Plum"));
            Add(new Color3(9062763, "Twilight Lavender"));
            Add(new Color3(5671037, "Wintergreen Dream"));
            Add(new Color3(16711418, "Baby Powder"));
            Add(new Color3(16765226, "Banana"));
            Add(new Color3(5211895, "Blueberry"));
            Add(new Color3(16765944, "Bubble Gum"));
            Add(new Color3(13195849, "Cedar Chest"));
            Add(new Color3(14296647, "Cherry"));
            Add(new Color3(12419680, "Chocolate"));
            Add(new Color3(16711422, "Coconut"));
            Add(new Color3(16777009, "Daffodil"));
            Add(new Color3(10188371, "Dirt"));
            Add(new Color3(4511656, "Eucalyptus"));
            // This "Fresh Air" carries 10938367, whereas the entry "Fresh Air (Sky Blue)" further
            // down carries 7788522; because the two name strings differ, both entries exist side
            // by side.
            Add(new Color3(10938367, "Fresh Air"));
            Add(new Color3(7286184, "Grape"));
            Add(new Color3(14311758, "Jelly Bean"));
            Add(new Color3(2438441, "Leather Jacket"));
            Add(new Color3(16777016, "Lemon"));
            Add(new Color3(1708304, "Licorice"));
            Add(new Color3(14389743, "Lilac"));
            Add(new Color3(11727618, "Lime"));
            Add(new Color3(16770253, "Lumber"));
            Add(new Color3(2183110, "New Car"));
            Add(new Color3(16746598, "Orange"));
            Add(new Color3(16765113, "Peach"));
            Add(new Color3(4563581, "Pine"));
            Add(new Color3(16732240, "Rose"));
            Add(new Color3(16764913, "Shampoo"));
            Add(new Color3(7570038, "Smoke"));
            Add(new Color3(13551855, "Soap"));
            Add(new Color3(16538253, "Strawberry"));
            Add(new Color3(16746381, "Tulip"));
            Add(new Color3(6578330, "Amethyst"));
            Add(new Color3(9647881, "Citrine"));
            Add(new Color3(1354121, "Emerald"));
            Add(new Color3(4627076, "Jade"));
            Add(new Color3(13652800, "Jasper"));
            Add(new Color3(4418745, "Lapis Lazuli"));
            Add(new Color3(4625558, "Malachite"));
            Add(new Color3(3844289, "Moonstone"));
            Add(new Color3(3487801, "Onyx"));
            Add(new Color3(11251016, "Peridot"));
            Add(new Color3(11563136, "Pink Pearl"));
            Add(new Color3(12408220, "Rose Quartz"));
            Add(new Color3(11157609, "Ruby"));
            Add(new Color3(2973089, "Sapphire"));
            Add(new Color3(8595981, "Smokey Topaz"));
            Add(new Color3(11888919, "Tiger's Eye"));
            // From here through Wash the Dog, each name ends with a standard crayon name in
            // parentheses, and each integer equals the one ColorPaletteCrayolaStd gives that
            // standard name. For example, 15299665 here is also its Burnt Sienna, and 16548005 on
            // the next line is also its Tickle Me Pink. Editing a value on one side without the
            // other breaks that match.
            Add(new Color3(15299665, "Baseball Mitt (Burnt Sienna)"));
            Add(new Color3(16548005, "Bubble Bath (Tickle Me Pink)"));
            Add(new Color3(12987714, "Earthworm (Brick Red)"));
            Add(new Color3(13213916, "Flower Shop (Wisteria)"));
            Add(new Color3(7788522, "Fresh Air (Sky Blue)"));
            Add(new Color3(16746547, "Grandma's Perfume (Orange)"));
            Add(new Color3(2730887, "Koala Tree (Jungle Green)"));
            Add(new Color3(11491646, "Pet Shop (Brown)"));
            Add(new Color3(96367, "Pine Tree (Pine Green)"));
            Add(new Color3(16763812, "Saw Dust (Peach)"));
            Add(new Color3(16569959, "Sharpening Pencils (Goldenrod)"));
            // 15534655 is the value ColorPaletteCrayolaStd adds for Red, so this entry and that
            // one carry the same colour value under different names.
            Add(new Color3(15534655, "Smell the Roses (Red)"));
            Add(new Color3(16509040, "Sunny Day (Yellow)"));
            Add(new Color3(16701533, "Wash the Dog (Dandelion)"));
            Add(new Color3(8707586, "Alien Armpit"));
            Add(new Color3(15240794, "Big Foot Feet"));
            Add(new Color3(14541418, "Booger Buster"));
            Add(new Color3(12923217, "Dingy Dungeon"));
            Add(new Color3(16768838, "Gargoyle Gas"));
            Add(new Color3(11557970, "Giant's Club"));
            Add(new Color3(16729190, "Magic Potion"));
            Add(new Color3(8556164, "Mummy's Tomb"));
            Add(new Color3(16601664, "Ogre Odor"));
            Add(new Color3(3740293, "Pixie Powder"));
            Add(new Color3(16745935, "Princess Perfume"));
            Add(new Color3(16729729, "Sasquatch Socks"));
            Add(new Color3(4966351, "Sea Serpent"));
            Add(new Color3(16739642, "Smashed Pumpkin"));
            Add(new Color3(16728140, "Sunburnt Cyclops"));
            // Last of the 156 Add calls; the constructor returns straight after it, so the palette
            // content is fixed once construction ends.
            Add(new Color3(10544895, "Winter Wizard"));
        }
    }
}
