/*
 * Defines a named palette of RAL paint and coating colors for the ColorSystem namespace, as a
 * sealed subclass of ColorPaletteBase. Its parameterless constructor sets the inherited Name and
 * Description, then makes 212 Add calls, each with a new Color3 built from an integer passed as
 * `e` and a display name passed as `n`. The entries come in nine blocks by the first digit of the
 * RAL number, from the 1000 series to the 9000 series, and follow ascending number order inside
 * each block. No other members or state exist, so the palette is fixed once construction finishes.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// Being sealed, this type cannot be subclassed, so the constructor below is the only place in
    /// it that decides the palette's contents; everything it sets goes through members inherited
    /// from ColorPaletteBase.
    /// </summary>
    public sealed class ColorPaletteRAL : ColorPaletteBase
    {
        /// <summary>
        /// Takes no arguments and rebuilds the full list on every instantiation: each new
        /// ColorPaletteRAL makes all 212 Add calls itself, since nothing here is static or cached
        /// between instances.
        /// </summary>
        public ColorPaletteRAL()
        {
            // The palette identifier is the literal "RAL", assigned before any entry is added, so
            // Name is already set when the first Add runs.
            this.Name = "RAL";
            // Describes the RAL system in plain prose for display alongside the palette; it is a
            // fixed literal and does not depend on the entries added below.
            this.Description = "RAL is used for defining standard colors for paint and coatings. The colors are used in architecture, construction, industry and road safety.";

            // The 1000 series: 30 yellows and beiges from RAL 1000 to RAL 1037, added in ascending
            // number order. The numbers are not consecutive (1007 is followed by 1011, 1021 by
            // 1023), so a new entry belongs at its numeric position, not at the end. Each name
            // string repeats the "RAL " prefix and the four-digit number before the color words,
            // and the `e` and `n` arguments are passed by name, so their order in the call does
            // not matter.
            this.Add(new Color3(e: 13419919, n: "RAL 1000 Green beige"));
            this.Add(new Color3(e: 13745290, n: "RAL 1001 Beige"));
            this.Add(new Color3(e: 13809523, n: "RAL 1002 Sand yellow"));
            this.Add(new Color3(e: 16235019, n: "RAL 1003 Signal yellow"));
            this.Add(new Color3(e: 14856199, n: "RAL 1004 Golden yellow"));
            this.Add(new Color3(e: 13147908, n: "RAL 1005 Honey yellow"));
            this.Add(new Color3(e: 14786816, n: "RAL 1006 Maize yellow"));
            this.Add(new Color3(e: 15178752, n: "RAL 1007 Daffodil yellow"));
            this.Add(new Color3(e: 11504212, n: "RAL 1011 Brown beige"));
            this.Add(new Color3(e: 14270498, n: "RAL 1012 Lemon yellow"));
            this.Add(new Color3(e: 15328718, n: "RAL 1013 Oyster white"));
            this.Add(new Color3(e: 14667425, n: "RAL 1014 Ivory"));
            this.Add(new Color3(e: 15392445, n: "RAL 1015 Light ivory"));
            this.Add(new Color3(e: 15396932, n: "RAL 1016 Sulfur yellow"));
            this.Add(new Color3(e: 16037714, n: "RAL 1017 Saffron yellow"));
            this.Add(new Color3(e: 15982651, n: "RAL 1018 Zinc yellow"));
            this.Add(new Color3(e: 10786173, n: "RAL 1019 Grey beige"));
            this.Add(new Color3(e: 10130532, n: "RAL 1020 Olive yellow"));
            this.Add(new Color3(e: 15649024, n: "RAL 1021 Rape yellow"));
            this.Add(new Color3(e: 15780352, n: "RAL 1023 traffic yellow"));
            this.Add(new Color3(e: 12098640, n: "RAL 1024 Ochre yellow"));
            this.Add(new Color3(e: 16121600, n: "RAL 1026 Luminous yellow"));
            this.Add(new Color3(e: 10718229, n: "RAL 1027 Curry"));
            this.Add(new Color3(e: 16755456, n: "RAL 1028 Melon yellow"));
            this.Add(new Color3(e: 14529039, n: "RAL 1032 Broom yellow"));
            this.Add(new Color3(e: 16427809, n: "RAL 1033 Dahlia yellow"));
            this.Add(new Color3(e: 15575894, n: "RAL 1034 Pastel yellow"));
            this.Add(new Color3(e: 10656133, n: "RAL 1035 Pearl beige"));
            this.Add(new Color3(e: 9598281, n: "RAL 1036 Pearl gold"));
            this.Add(new Color3(e: 15639045, n: "RAL 1037 Sun yellow"));

            // The 2000 series: 13 oranges from RAL 2000 to RAL 2013, still in ascending order. The
            // next number after 2005 is 2007, and the last entry here, 2013, is a pearl shade, the
            // same placement the 1000 block uses for its pearl entries near its end.
            this.Add(new Color3(e: 14514439, n: "RAL 2000 Yellow orange"));
            this.Add(new Color3(e: 12471840, n: "RAL 2001 Red orange"));
            this.Add(new Color3(e: 12990759, n: "RAL 2002 Vermillion"));
            this.Add(new Color3(e: 16417835, n: "RAL 2003 Pastel orange"));
            this.Add(new Color3(e: 15162130, n: "RAL 2004 Pure orange"));
            this.Add(new Color3(e: 16720640, n: "RAL 2005 Luminous orange"));
            this.Add(new Color3(e: 16753697, n: "RAL 2007 Luminous bright orange"));
            this.Add(new Color3(e: 15955244, n: "RAL 2008 Bright red orange"));
            this.Add(new Color3(e: 14767361, n: "RAL 2009 traffic orange"));
            this.Add(new Color3(e: 13919535, n: "RAL 2010 Signal orange"));
            this.Add(new Color3(e: 15498277, n: "RAL 2011 Deep orange"));
            this.Add(new Color3(e: 14379600, n: "RAL 2012 Salmon orange"));
            this.Add(new Color3(e: 9782567, n: "RAL 2013 Pearl orange"));

            // The 3000 series: 25 reds and pinks from RAL 3000 to RAL 3033, in ascending order
            // with gaps such as 3005 to 3007. The pearl entries 3032 and 3033 come last, after the
            // luminous and pure reds.
            this.Add(new Color3(e: 11216164, n: "RAL 3000 Flame red"));
            this.Add(new Color3(e: 10494248, n: "RAL 3001 Signal red"));
            this.Add(new Color3(e: 10560299, n: "RAL 3002 Carmine red"));
            this.Add(new Color3(e: 9248044, n: "RAL 3003 Ruby red"));
            this.Add(new Color3(e: 7348009, n: "RAL 3004 Purple red"));
            this.Add(new Color3(e: 6168616, n: "RAL 3005 Wine red"));
            this.Add(new Color3(e: 4203045, n: "RAL 3007 Black red"));
            this.Add(new Color3(e: 7354161, n: "RAL 3009 Oxide red"));
            this.Add(new Color3(e: 8268076, n: "RAL 3011 Brown red"));
            this.Add(new Color3(e: 13340019, n: "RAL 3012 Beige red"));
            this.Add(new Color3(e: 10236462, n: "RAL 3013 Tomato red"));
            this.Add(new Color3(e: 13923449, n: "RAL 3014 Antique pink"));
            this.Add(new Color3(e: 14788269, n: "RAL 3015 Light pink"));
            this.Add(new Color3(e: 11288628, n: "RAL 3016 Coral red"));
            this.Add(new Color3(e: 13849695, n: "RAL 3017 Rose"));
            this.Add(new Color3(e: 13713746, n: "RAL 3018 Strawberry red"));
            this.Add(new Color3(e: 12653084, n: "RAL 3020 traffic red"));
            this.Add(new Color3(e: 13987158, n: "RAL 3022 Salmon pink"));
            this.Add(new Color3(e: 16187392, n: "RAL 3024 Luminous red"));
            this.Add(new Color3(e: 16711680, n: "RAL 3026 Luminous bright red"));
            this.Add(new Color3(e: 11804737, n: "RAL 3027 Raspberry red"));
            this.Add(new Color3(e: 15148306, n: "RAL 3028 Pure red"));
            this.Add(new Color3(e: 11285051, n: "RAL 3031 Orient red"));
            this.Add(new Color3(e: 7410977, n: "RAL 3032 Pearl ruby red"));
            this.Add(new Color3(e: 11684931, n: "RAL 3033 Pearl pink"));

            // The 4000 series: 12 violets and lilacs from RAL 4001 to RAL 4012. This is the only
            // block that does not open on an x000 number, since its first call is for 4001.
            this.Add(new Color3(e: 9067139, n: "RAL 4001 Red lilac"));
            this.Add(new Color3(e: 9649488, n: "RAL 4002 Red violet"));
            this.Add(new Color3(e: 13720463, n: "RAL 4003 Heather violet"));
            this.Add(new Color3(e: 6886969, n: "RAL 4004 Claret violet"));
            this.Add(new Color3(e: 8610717, n: "RAL 4005 Blue lilac"));
            this.Add(new Color3(e: 10036594, n: "RAL 4006 Traffic purple"));
            this.Add(new Color3(e: 4857915, n: "RAL 4007 Purple violet"));
            this.Add(new Color3(e: 9455236, n: "RAL 4008 Signal violet"));
            this.Add(new Color3(e: 10717589, n: "RAL 4009 Pastel violet"));
            this.Add(new Color3(e: 12990072, n: "RAL 4010 Telemagenta"));
            this.Add(new Color3(e: 8876961, n: "RAL 4011 Pearl violet"));
            this.Add(new Color3(e: 7039104, n: "RAL 4012 Pearl blackberry"));

            // The 5000 series: 25 blues from RAL 5000 to RAL 5026, in ascending order. 5005 is
            // followed by 5007, and 5015 by 5017. The two pearl blues close the block, as pearl
            // shades do in the other series.
            this.Add(new Color3(e: 3689584, n: "RAL 5000 Violet blue"));
            this.Add(new Color3(e: 2049892, n: "RAL 5001 Green blue"));
            this.Add(new Color3(e: 2829436, n: "RAL 5002 Ultramarine blue"));
            this.Add(new Color3(e: 2766678, n: "RAL 5003 Sapphire blue"));
            this.Add(new Color3(e: 1908522, n: "RAL 5004 Black blue"));
            this.Add(new Color3(e: 1394825, n: "RAL 5005 Signal blue"));
            this.Add(new Color3(e: 4286349, n: "RAL 5007 Brilliant blue"));
            this.Add(new Color3(e: 3226696, n: "RAL 5008 Grey blue"));
            this.Add(new Color3(e: 3037560, n: "RAL 5009 Azure blue"));
            this.Add(new Color3(e: 1262716, n: "RAL 5010 Gentian blue"));
            this.Add(new Color3(e: 2305087, n: "RAL 5011 Steel blue"));
            this.Add(new Color3(e: 3441080, n: "RAL 5012 Light blue"));
            this.Add(new Color3(e: 2305363, n: "RAL 5013 Cobalt blue"));
            this.Add(new Color3(e: 7109784, n: "RAL 5014 Pigeon blue"));
            this.Add(new Color3(e: 2651314, n: "RAL 5015 Sky blue"));
            this.Add(new Color3(e: 938381, n: "RAL 5017 Traffic blue"));
            this.Add(new Color3(e: 2197647, n: "RAL 5018 Turquoise blue"));
            this.Add(new Color3(e: 1726340, n: "RAL 5019 Capri blue"));
            this.Add(new Color3(e: 737617, n: "RAL 5020 Ocean blue"));
            this.Add(new Color3(e: 488314, n: "RAL 5021 Water blue"));
            this.Add(new Color3(e: 3091034, n: "RAL 5022 Night blue"));
            this.Add(new Color3(e: 5072526, n: "RAL 5023 Distant blue"));
            this.Add(new Color3(e: 6984624, n: "RAL 5024 Pastel blue"));
            this.Add(new Color3(e: 2712696, n: "RAL 5025 Pearl Gentian blue"));
            this.Add(new Color3(e: 1059924, n: "RAL 5026 Pearl night blue"));

            // The 6000 series: 36 greens and turquoises from RAL 6000 to RAL 6038, the second
            // largest block after the greys. The numbers skip from 6022 to 6024 and from 6029 to
            // 6032, and the luminous green 6038 is the final entry.
            this.Add(new Color3(e: 3307106, n: "RAL 6000 Patina green"));
            this.Add(new Color3(e: 2650430, n: "RAL 6001 Emerald green"));
            this.Add(new Color3(e: 2581045, n: "RAL 6002 Leaf green"));
            this.Add(new Color3(e: 4937534, n: "RAL 6003 Olive Green"));
            this.Add(new Color3(e: 934467, n: "RAL 6004 Blue green"));
            this.Add(new Color3(e: 1000246, n: "RAL 6005 Moss green"));
            this.Add(new Color3(e: 4211515, n: "RAL 6006 Grey olive"));
            this.Add(new Color3(e: 2634788, n: "RAL 6007 Bottle green"));
            this.Add(new Color3(e: 3487790, n: "RAL 6008 Brown green"));
            this.Add(new Color3(e: 2505007, n: "RAL 6009 Fir green"));
            this.Add(new Color3(e: 4093243, n: "RAL 6010 Grass green"));
            this.Add(new Color3(e: 6849115, n: "RAL 6011 Reseda green"));
            this.Add(new Color3(e: 3227709, n: "RAL 6012 Black green"));
            this.Add(new Color3(e: 7961690, n: "RAL 6013 Reed green"));
            this.Add(new Color3(e: 4473655, n: "RAL 6014 Yellow olive"));
            this.Add(new Color3(e: 4014138, n: "RAL 6015 Black olive"));
            this.Add(new Color3(e: 158290, n: "RAL 6016 Turquoise green"));
            this.Add(new Color3(e: 4621889, n: "RAL 6017 May green"));
            this.Add(new Color3(e: 4760639, n: "RAL 6018 Yellow green"));
            // The name keeps its lowercase "pastel" as written; the name strings are stored
            // exactly as given, so their spelling and case are whatever these literals hold.
            this.Add(new Color3(e: 12048817, n: "RAL 6019 pastel green"));
            this.Add(new Color3(e: 3491635, n: "RAL 6020 Chrome green"));
            this.Add(new Color3(e: 8823932, n: "RAL 6021 Pale green"));
            this.Add(new Color3(e: 4078642, n: "RAL 6022 Brown olive"));
            this.Add(new Color3(e: 34644, n: "RAL 6024 Traffic green"));
            this.Add(new Color3(e: 5469500, n: "RAL 6025 Fern green"));
            this.Add(new Color3(e: 23890, n: "RAL 6026 Opal green"));
            this.Add(new Color3(e: 8503483, n: "RAL 6027 Light green"));
            this.Add(new Color3(e: 2970950, n: "RAL 6028 Pine green"));
            this.Add(new Color3(e: 29251, n: "RAL 6029 Mint green"));
            this.Add(new Color3(e: 1017176, n: "RAL 6032 Signal green"));
            this.Add(new Color3(e: 4688516, n: "RAL 6033 Mint turquoise"));
            this.Add(new Color3(e: 8368306, n: "RAL 6034 Pastel turquoise"));
            this.Add(new Color3(e: 1791020, n: "RAL 6035 Pearl green"));
            this.Add(new Color3(e: 23884, n: "RAL 6036 Pearl opal green"));
            this.Add(new Color3(e: 2483986, n: "RAL 6037 Pure green"));
            this.Add(new Color3(e: 63232, n: "RAL 6038 Luminous green"));

            // The 7000 series: 38 greys from RAL 7000 to RAL 7048, the largest block in the
            // palette. Gaps are wider here, for example 7016 to 7021 and 7026 to 7030, so the
            // ascending order must be checked by number when inserting.
            this.Add(new Color3(e: 8293266, n: "RAL 7000 Squirrel grey"));
            this.Add(new Color3(e: 9410975, n: "RAL 7001 Silver grey"));
            this.Add(new Color3(e: 8486760, n: "RAL 7002 Olive grey"));
            this.Add(new Color3(e: 8026989, n: "RAL 7003 Moss grey"));
            this.Add(new Color3(e: 10395809, n: "RAL 7004 Signal grey"));
            this.Add(new Color3(e: 7041391, n: "RAL 7005 Mouse grey"));
            this.Add(new Color3(e: 7696225, n: "RAL 7006 Beige grey"));
            this.Add(new Color3(e: 7628355, n: "RAL 7008 Khaki grey"));
            this.Add(new Color3(e: 5988953, n: "RAL 7009 Green grey"));
            this.Add(new Color3(e: 5725527, n: "RAL 7010 Tarpaulin grey"));
            this.Add(new Color3(e: 5594465, n: "RAL 7011 Iron grey"));
            this.Add(new Color3(e: 5857635, n: "RAL 7012 Basalt grey"));
            this.Add(new Color3(e: 5592392, n: "RAL 7013 Brown-grey also"));
            this.Add(new Color3(e: 5330524, n: "RAL 7015 Slate grey"));
            this.Add(new Color3(e: 3620675, n: "RAL 7016 Anthracite grey"));
            this.Add(new Color3(e: 3027508, n: "RAL 7021 Black grey"));
            this.Add(new Color3(e: 4934982, n: "RAL 7022 Umbra grey"));
            this.Add(new Color3(e: 8488057, n: "RAL 7023 Concrete grey"));
            this.Add(new Color3(e: 4672080, n: "RAL 7024 Graphite grey"));
            this.Add(new Color3(e: 3621959, n: "RAL 7026 Granite grey"));
            this.Add(new Color3(e: 9671560, n: "RAL 7030 Stone grey"));
            this.Add(new Color3(e: 6121840, n: "RAL 7031 Blue grey"));
            this.Add(new Color3(e: 12171688, n: "RAL 7032 Pebble grey"));
            this.Add(new Color3(e: 8489337, n: "RAL 7033 Cement grey"));
            this.Add(new Color3(e: 9671030, n: "RAL 7034 Yellow grey"));
            this.Add(new Color3(e: 13357260, n: "RAL 7035 Light grey"));
            this.Add(new Color3(e: 10131095, n: "RAL 7036 Platinum grey"));
            this.Add(new Color3(e: 8159102, n: "RAL 7037 Dusty grey"));
            this.Add(new Color3(e: 11843760, n: "RAL 7038 Agate grey"));
            this.Add(new Color3(e: 7039327, n: "RAL 7039 Quartz grey"));
            this.Add(new Color3(e: 10331046, n: "RAL 7040 Window grey"));
            // Two entries share the "Traffic grey" words and differ only by the trailing letter in
            // their names, in addition to their numbers 7042 and 7043, so the letter is part of
            // the name text.
            this.Add(new Color3(e: 9410197, n: "RAL 7042 Traffic grey A"));
            this.Add(new Color3(e: 5133393, n: "RAL 7043 Traffic grey B"));
            this.Add(new Color3(e: 12434866, n: "RAL 7044 Silk grey"));
            // The three "Telegrey" entries carry a trailing digit in their names (1, 2 and 4) that
            // is separate from their RAL numbers 7045, 7046 and 7047.
            this.Add(new Color3(e: 9541274, n: "RAL 7045 Telegrey 1"));
            this.Add(new Color3(e: 8554894, n: "RAL 7046 Telegrey 2"));
            this.Add(new Color3(e: 13619407, n: "RAL 7047 Telegrey 4"));
            this.Add(new Color3(e: 8946037, n: "RAL 7048 Pearl mouse grey"));

            // The 8000 series: 20 browns from RAL 8000 to RAL 8029, in ascending order with gaps
            // such as 8004 to 8007 and 8025 to 8028. The pearl copper entry 8029 ends the block.
            this.Add(new Color3(e: 8941890, n: "RAL 8000 Green brown"));
            this.Add(new Color3(e: 10251056, n: "RAL 8001 Ochre brown"));
            this.Add(new Color3(e: 8081729, n: "RAL 8002 Signal brown"));
            this.Add(new Color3(e: 8410159, n: "RAL 8003 Clay brown"));
            this.Add(new Color3(e: 9391669, n: "RAL 8004 Copper brown"));
            this.Add(new Color3(e: 7293487, n: "RAL 8007 Fawn brown"));
            this.Add(new Color3(e: 7294760, n: "RAL 8008 Olive brown"));
            this.Add(new Color3(e: 5913129, n: "RAL 8011 Nut brown"));
            this.Add(new Color3(e: 6764593, n: "RAL 8012 Red brown"));
            this.Add(new Color3(e: 4798765, n: "RAL 8014 Sepia brown"));
            this.Add(new Color3(e: 6502964, n: "RAL 8015 Chestnut brown"));
            this.Add(new Color3(e: 4992806, n: "RAL 8016 Mahogany brown"));
            this.Add(new Color3(e: 4469293, n: "RAL 8017 Chocolate brown"));
            this.Add(new Color3(e: 4143674, n: "RAL 8019 Grey brown"));
            this.Add(new Color3(e: 2170656, n: "RAL 8022 Black brown"));
            this.Add(new Color3(e: 10903087, n: "RAL 8023 Orange brown"));
            this.Add(new Color3(e: 7951676, n: "RAL 8024 Beige brown"));
            this.Add(new Color3(e: 7691337, n: "RAL 8025 Pale brown"));
            this.Add(new Color3(e: 5126961, n: "RAL 8028 Terra brown"));
            this.Add(new Color3(e: 7748648, n: "RAL 8029 Pearl copper"));

            // The 9000 series: 13 entries from RAL 9001 to RAL 9023, the final block and the last
            // Add calls of the constructor. Unlike the other blocks it mixes whites, blacks,
            // aluminum shades and pearl greys, so its names, not a single hue, group it. Once RAL
            // 9023 is added the palette is complete, with 212 entries in total.
            this.Add(new Color3(e: 16643299, n: "RAL 9001 Cream"));
            this.Add(new Color3(e: 15199194, n: "RAL 9002 Grey white"));
            this.Add(new Color3(e: 16053492, n: "RAL 9003 Signal white"));
            this.Add(new Color3(e: 2631720, n: "RAL 9004 Signal black"));
            this.Add(new Color3(e: 657930, n: "RAL 9005 Jet black"));
            this.Add(new Color3(e: 10855845, n: "RAL 9006 White aluminum"));
            this.Add(new Color3(e: 9408399, n: "RAL 9007 Grey aluminum"));
            this.Add(new Color3(e: 1842204, n: "RAL 9011 Graphite black"));
            this.Add(new Color3(e: 16185078, n: "RAL 9016 Traffic white"));
            this.Add(new Color3(e: 1973790, n: "RAL 9017 Traffic black"));
            this.Add(new Color3(e: 14145495, n: "RAL 9018 Papyrus white"));
            this.Add(new Color3(e: 10263708, n: "RAL 9022 Pearl light grey"));
            this.Add(new Color3(e: 8553090, n: "RAL 9023 Pearl dark grey"));
        }
    }
}
