/*
 * Populates a palette with BS 4800 colors. The inherited Name and Description are assigned first.
 * Each color is then added as a Color3 made from a uint literal and a label that begins with a
 * code of two digits, a letter and two digits, such as 04-C-31. The 120 Add calls form two runs.
 * The first 22 are ordered by the letter, then by the leading digits. The remaining 98 ascend by
 * the leading digits, then by the letter, then by the last number. No code appears twice.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// An sRGB-based color palette implementation whose colors correspond to the standard colors from the British 
    /// Standard BS 4800, which specifies colors for building and construction works.
    /// </summary>
    public sealed class ColorPaletteBS4800 : ColorPaletteBase
    {

        /// <summary>
        /// Creates a new <see cref="ColorPaletteBS4800"/>.
        /// </summary>
        public ColorPaletteBS4800()
        {

            // Define the palette's metadata...
            Name = "BS 4800";
            // These assignments set members inherited from ColorPaletteBase. Because they run
            // before the Add calls, the palette's metadata is set while its color list is still
            // being filled.
            Description = "British Standards BS 4800 specifies colors for building and construction works.";

            // ... and the palette's colors.

            // Colors from British Standard BS 4800:
            Add(new Color3(16705493u, "04-C-31 Pink"));
            Add(new Color3(15574642u, "06-C-35 Light orange"));
            Add(new Color3(4926487u, "06-C-40 Brown"));
            Add(new Color3(15712905u, "08-C-33 Beige"));
            Add(new Color3(15330988u, "12-C-31 Light yellow"));
            // "Green" also labels 12-D-41, 12-E-55 and 14-E-50, each with a different value. Only
            // the code part of the label separates these four entries.
            Add(new Color3(6187803u, "12-C-37 Green"));
            // The D codes of the first run begin here, with 08-D-41 following the last C code,
            // 12-C-37, even though 08 is lower than 12.
            Add(new Color3(16694133u, "08-D-41 Yellow"));
            Add(new Color3(13951603u, "12-D-41 Green"));
            Add(new Color3(9942485u, "20-D-41 Powder blue"));
            Add(new Color3(11513301u, "22-D-41 Purple"));
            Add(new Color3(13581089u, "04-E-55 Red"));
            // "Carnival red" also appears inside the 04-E-53 label further down, which carries a
            // different value (14767422 against 13048876 here).
            Add(new Color3(13048876u, "04-E-56 Carnival red"));
            Add(new Color3(6958137u, "04-E-58 Purple"));
            Add(new Color3(16358956u, "08-E-55 Orange"));
            Add(new Color3(16763653u, "10-E-55 Cannary yellow"));
            Add(new Color3(6135865u, "12-E-55 Green"));
            Add(new Color3(12640706u, "14-E-49 Light green"));
            Add(new Color3(10343068u, "14-E-50 Green"));
            Add(new Color3(9950664u, "16-E-50 Turquoise"));
            Add(new Color3(618162u, "20-E-53 Blue"));
            Add(new Color3(83842u, "20-E-56 Blue"));
            Add(new Color3(9458575u, "24-E-53 Purple"));
            // The second run begins here and restarts at 00-A-01. From this point the order is
            // leading digits, then letter, then final number. For example, 04-B-21 comes before
            // 04-C-33, which comes before 04-D-44.
            Add(new Color3(14606034u, "00-A-01 Ash grey / Oyster grey / Portland"));
            Add(new Color3(11909299u, "00-A-05 Goose grey / Sea mist / Goosewing"));
            Add(new Color3(7898501u, "00-A-09 Flint grey / Flint"));
            Add(new Color3(3691858u, "00-A-13 Storm grey / Greyfriar"));
            // Alternative names share one label, joined by " / ", instead of becoming separate Add
            // calls. One code therefore always gives one entry, however many names it has.
            Add(new Color3(16240847u, "02-C-33 Lupin pink / Candy floss / Pink wafer"));
            Add(new Color3(11105921u, "02-C-37 Clover pink / Corinth / Fontana"));
            Add(new Color3(6899535u, "02-C-39 Victoria plum / Aubergine / Plum"));
            Add(new Color3(4145218u, "02-C-40 Deep plum / Loganberry"));
            Add(new Color3(16641766u, "04-B-15 Rosepetal / Pastel pink / Dawn pink"));
            Add(new Color3(15390154u, "04-B-17 Dusty pink / Tea rose / Tearose"));
            Add(new Color3(10852236u, "04-B-21 Sable / Sierra"));
            Add(new Color3(16435900u, "04-C-33 Orchid pink / Parisian pink / Shell"));
            Add(new Color3(11303019u, "04-C-37 Autumn brown / Rosevale"));
            Add(new Color3(7359039u, "04-C-39 Brick red / Copperbeech"));
            Add(new Color3(11557707u, "04-D-44 Misty red / Tawny"));
            Add(new Color3(9126193u, "04-D-45 Dark cherry / Russet / Monarch"));
            Add(new Color3(16772320u, "04-E-49 Rose pink / Petal"));
            Add(new Color3(16219492u, "04-E-51 Salmon red / Lobster / Azalea"));
            Add(new Color3(14767422u, "04-E-53 Poppy / Carnival red"));
            Add(new Color3(16241578u, "06-C-33 Peach / Cameo"));
            Add(new Color3(10449241u, "06-C-37 Leather brown / Brownstone"));
            Add(new Color3(6506297u, "06-C-39 Saddle brown / Saddle"));
            Add(new Color3(13469258u, "06-D-43 Mid tan / Kalahari / Cinnamon"));
            Add(new Color3(9394237u, "06-D-45 Teak / Mace"));
            Add(new Color3(16763010u, "06-E-50 Mellow apricot / Apricot"));
            Add(new Color3(16751457u, "06-E-51 Mandarin orange / Clementine / Calendula"));
            Add(new Color3(12348988u, "06-E-56 Maori brown / Nectarine"));
            Add(new Color3(16775139u, "08-B-15 Magnolia"));
            Add(new Color3(15325891u, "08-B-17 Honey beige / Fawn / Sandstone"));
            Add(new Color3(10919054u, "08-B-21 Antelope"));
            Add(new Color3(6972509u, "08-B-25 Beaver brown / Beaver"));
            Add(new Color3(3882045u, "08-B-29 Bitter chocolate / Vandyke"));
            Add(new Color3(16774870u, "08-C-31 Honeysuckle cream / Blush stone"));
            // "Beige" is also the name of 08-C-33 in the first run. The two entries differ in code
            // and in value (14397818 here against 15712905 there).
            Add(new Color3(14397818u, "08-C-35 Beige"));
            Add(new Color3(10320973u, "08-C-37 Caramel / Bracken"));
            Add(new Color3(6442814u, "08-C-39 Coffee / Bison"));
            Add(new Color3(16301868u, "08-E-51 Golden yellow / Amber / Goldcup"));
            Add(new Color3(14210765u, "10-A-03 Dawn grey / Sink grey / Flake grey"));
            Add(new Color3(10460825u, "10-A-07 Nimbus grey / Wood ash / Woodash"));
            Add(new Color3(6317671u, "10-A-11 Charcoal grey / Storm / Rhino"));
            Add(new Color3(16776420u, "10-B-15 Creamy white / Ivory / Gardenia"));
            Add(new Color3(14735028u, "10-B-17 Oatmeal / Greystone / Hopsack"));
            Add(new Color3(10854534u, "10-B-21 Lizard grey"));
            Add(new Color3(7301976u, "10-B-25 Turtle green / Turtle"));
            Add(new Color3(3815472u, "10-B-29 Vandyke brown / Ironstone"));
            // "Ivory" also appears in the 10-B-15 label three lines above. Any text search on that
            // name alone would match both entries.
            Add(new Color3(16774608u, "10-C-31 Ivory / Champagne / Buttermilk"));
            Add(new Color3(16443048u, "10-C-33 Vanilla / Pollen"));
            Add(new Color3(13416047u, "10-C-35 Wheat / Golden bronze / Savannah"));
            Add(new Color3(5852977u, "10-C-39 Dark olive / Saluki / Seaweed / Riverbed"));
            Add(new Color3(13678658u, "10-D-43 Golden maize / Banana / Capricorn"));
            Add(new Color3(9997368u, "10-D-45 French mustard / Florida"));
            Add(new Color3(16709299u, "10-E-49 Pale primrose / Pale lemon / Jonquil"));
            Add(new Color3(16771957u, "10-E-50 Light grapefruit / Forsythia"));
            Add(new Color3(15918120u, "10-E-53 Sunflower yellow / Canary / Aztec"));
            Add(new Color3(16579296u, "12-B-15 Sea foam / Seafoam"));
            Add(new Color3(14539959u, "12-B-17 Green Mist / Willow"));
            Add(new Color3(10725257u, "12-B-21 Mineral green / Opaline / Moorland"));
            Add(new Color3(6909018u, "12-B-25 Spruce green / Thyme / Chive"));
            Add(new Color3(3817011u, "12-B-29 Midnight green / Juniper"));
            Add(new Color3(14409119u, "12-C-33 Green haze / Catkin"));
            Add(new Color3(4804653u, "12-C-39 Ivy green / Orchard"));
            Add(new Color3(9411896u, "12-D-43 Greengage / Sapling / Springleaf"));
            Add(new Color3(6450713u, "12-D-45 Dark laurel / Tundra / Sherwood"));
            Add(new Color3(13819209u, "12-E-51 Pale lime / Citrine"));
            Add(new Color3(10730818u, "12-E-53 Linden green / Linden"));
            Add(new Color3(15858665u, "14-C-31 Glacial green / Alpine"));
            Add(new Color3(11321259u, "14-C-35 Iceplant green / Braemar"));
            Add(new Color3(4083777u, "14-C-39 Holly green / Hollybush"));
            Add(new Color3(3291179u, "14-C-40 Moss green / Conifer"));
            Add(new Color3(7649657u, "14-E-51 Bright green / Goblin / Garland"));
            Add(new Color3(4492640u, "14-E-53 Irish green / Avarice / Verona"));
            Add(new Color3(12967382u, "16-C-33 Duckegg / Duck egg blue"));
            Add(new Color3(6588551u, "16-C-37 Reef green / Orion"));
            Add(new Color3(2510674u, "16-D-45 Dark jade / Scarab"));
            Add(new Color3(4951696u, "16-E-53 Aquamarine / Seafarer / Lido"));
            Add(new Color3(14082012u, "18-B-17 Blue mink / Silver haze / Heron"));
            Add(new Color3(10265765u, "18-B-21 Squirrel grey / Tideway"));
            Add(new Color3(6975347u, "18-B-25 Dark admiralty grey / Merlin"));
            Add(new Color3(3355445u, "18-B-29 Raven"));
            Add(new Color3(16646136u, "18-C-31 Ice blue / Spindrift"));
            Add(new Color3(10663870u, "18-C-35 Corvette blue / Pigeon"));
            Add(new Color3(3887716u, "18-C-39 Fathom blue / Deep river / Dolphin"));
            Add(new Color3(6063773u, "18-D-43 Dresden blue"));
            Add(new Color3(15071732u, "18-E-49 Crystal blue / Astral blue / Pinefrost"));
            Add(new Color3(12444137u, "18-E-50 Ribbon blue / Cirrus"));
            Add(new Color3(6660803u, "18-E-51 Delphinium Blue / Mermaid / Larkspur"));
            Add(new Color3(2451873u, "18-E-53 Tartan blue / Cobalt blue / Regatta"));
            Add(new Color3(13425900u, "20-C-33 Porcelain blue / Pompadour"));
            Add(new Color3(7637414u, "20-C-37 Larkspur blue / Viking"));
            Add(new Color3(2701131u, "20-C-40 Duchess blue / Midnight"));
            Add(new Color3(3889024u, "20-D-45 Sapphire blue / Maritime / Trafalgar"));
            Add(new Color3(7512793u, "20-E-51 Cornflower blue / Corfu / Cornflower"));
            // The 22 codes begin here. Only three more prefixes (22-C, 22-D and 24-C) follow
            // before the list ends.
            Add(new Color3(16316142u, "22-B-15 Pearl grey / Swansdown"));
            Add(new Color3(14408154u, "22-B-17 Pale lavender / Haze / Dove"));
            Add(new Color3(8683167u, "22-C-37 Purple heather / Heather"));
            Add(new Color3(5394305u, "22-D-45 Deep purple / Pageant"));
            Add(new Color3(15061467u, "24-C-33 Pale lilac / Mallow"));
            // 24-C-39 is the last of the 120 Add calls and the highest code in the second run.
            // When the constructor returns, the palette holds all entries in the order listed.
            Add(new Color3(6834795u, "24-C-39 Regal violet / Regalia"));
        }

    }

}
