/*
 * Builds a fixed color palette for AS 2700. The parameterless constructor first sets the inherited
 * Name and Description. It then makes one Add call per color, each passing a Color3 built from a
 * uint literal and a label. Nothing is computed: every entry is a literal, and the class is sealed
 * and takes no arguments, so every instance gets the same 205 entries in the same order. The
 * entries run through the letter prefixes B, G, N, P, R, T, X and Y in that order, and within each
 * prefix by ascending two-digit number.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// An sRGB-based color palette implementation whose colors correspond to the standard colors from the Australian
    /// standard AS 2700.
    /// </summary>
    public sealed class ColorPaletteAS2700 : ColorPaletteBase
    {

        /// <summary>
        /// Creates a new <see cref="ColorPaletteAS2700"/>.
        /// </summary>
        public ColorPaletteAS2700()
        {

            // Define the palette's metadata...
            Name = "AS 2700";
            // Name and Description are not declared in this class, so these assignments set
            // members inherited from ColorPaletteBase. They run before any Add call, so the
            // metadata is already set while the color list is still being filled.
            Description = "Australian Independent Colour Standard AS 2700.";

            // ... and the palette's colors.

            // Colors from Australian Standard AS 2700:
            Add(new Color3(2832240u, "B11 Rich Blue"));
            // Each label holds the AS 2700 code (a letter and two digits), a space and the common
            // name, all in one string. The numeric literal is handed to Color3 as written; this
            // constructor neither checks nor converts it.
            Add(new Color3(2897251u, "B12 Royal Blue"));
            Add(new Color3(2633805u, "B13 Navy Blue"));
            Add(new Color3(2638443u, "B14 Saphhire"));
            Add(new Color3(1330031u, "B15 Mid Blue"));
            Add(new Color3(2904216u, "B21 Ultramarine"));
            Add(new Color3(2183319u, "B22 Homebush Blue"));
            Add(new Color3(1527696u, "B23 Bright Blue"));
            Add(new Color3(1860243u, "B24 Harbour Blue"));
            Add(new Color3(5281708u, "B25 Aqua"));
            Add(new Color3(12044507u, "B32 Powder Blue"));
            Add(new Color3(14739170u, "B33 Mist Blue"));
            Add(new Color3(3447226u, "B34 Paradise Blue"));
            Add(new Color3(13493474u, "B35 Pale Blue"));
            Add(new Color3(6001873u, "B41 Bluebell"));
            Add(new Color3(6191257u, "B42 Purple Blue"));
            Add(new Color3(6454413u, "B43 Grey Blue"));
            Add(new Color3(12632257u, "B44 Light Grey Blue"));
            Add(new Color3(8239047u, "B45 Sky Blue"));
            Add(new Color3(3699116u, "B51 Periwinkle"));
            Add(new Color3(5203314u, "B53 Dark Grey Blue"));
            Add(new Color3(4160660u, "B55 Storm Blue"));
            Add(new Color3(2832499u, "B61 Coral Sea"));
            Add(new Color3(2697780u, "B62 Midnight Blue"));
            Add(new Color3(3554885u, "B64 Charcoal"));
            // The G entries start here, after the last B entry (B64). Like every prefix block in
            // this list, they run in ascending order of the two-digit number, here from G11 to
            // G67.
            Add(new Color3(2439730u, "G11 Bottle Green"));
            Add(new Color3(2179885u, "G12 Holly"));
            Add(new Color3(1662773u, "G13 Emerald"));
            Add(new Color3(3364653u, "G14 Moss Green"));
            Add(new Color3(4016429u, "G15 Rainforest Green"));
            Add(new Color3(3167298u, "G16 Traffic Green"));
            // The u suffix makes every literal in this list a uint, small ones such as 27461
            // included, so each call passes the same type whatever the size of the value.
            Add(new Color3(27461u, "G17 Mint Green"));
            Add(new Color3(1209427u, "G21 Jade"));
            Add(new Color3(7906945u, "G22 Serpentine"));
            Add(new Color3(3368500u, "G23 Shamrock"));
            Add(new Color3(4681782u, "G24 Fern Tree"));
            Add(new Color3(5856042u, "G25 Olive"));
            Add(new Color3(5150787u, "G26 Apple Green"));
            Add(new Color3(98125u, "G27 Homebush Green"));
            Add(new Color3(4622949u, "G31 Vertigris"));
            Add(new Color3(11520952u, "G32 Opaline"));
            Add(new Color3(8100180u, "G33 Lettuce"));
            Add(new Color3(7699532u, "G34 Avocado"));
            Add(new Color3(9015854u, "G35 Lime Green"));
            Add(new Color3(9811003u, "G36 Kikuyu"));
            Add(new Color3(4564330u, "G37 Beanstalk"));
            Add(new Color3(886621u, "G41 Lawn Green"));
            Add(new Color3(14016978u, "G42 Glacier"));
            Add(new Color3(13158567u, "G43 Surf Green"));
            Add(new Color3(10072441u, "G44 Palm Green"));
            Add(new Color3(13093261u, "G45 Chartreuse"));
            Add(new Color3(12568638u, "G46 Citronella"));
            Add(new Color3(11390120u, "G47 Crystal Green"));
            Add(new Color3(354127u, "G51 Spruce"));
            Add(new Color3(6714715u, "G52 Eucalyptus"));
            Add(new Color3(9606265u, "G53 Banksia"));
            Add(new Color3(8029037u, "G54 Mist Green"));
            Add(new Color3(10987916u, "G55 Lichen"));
            Add(new Color3(6779465u, "G56 Sage Green"));
            Add(new Color3(2635059u, "G61 Dark Green"));
            Add(new Color3(6385761u, "G62 Rivergum"));
            Add(new Color3(3355444u, "G63 Deep Bronze Green"));
            Add(new Color3(6185299u, "G64 Slate"));
            Add(new Color3(6119246u, "G65 Ti-Tree"));
            Add(new Color3(4738111u, "G66 Environment Green"));
            Add(new Color3(3032122u, "G67 Zucchini"));
            // The N block runs from N11 to N65 and follows the same rule as the blocks around it:
            // the prefix letter first, then ascending number.
            Add(new Color3(14209991u, "N11 Pearl Grey"));
            Add(new Color3(13421772u, "N12 Pastel Grey"));
            Add(new Color3(10656659u, "N15 Homebush Grey"));
            Add(new Color3(12894649u, "N22 Cloud Grey"));
            // 13421772 is the same value given for N12 Pastel Grey four lines above. The palette
            // therefore receives two entries with identical values whose labels differ only in
            // code and name.
            Add(new Color3(13421772u, "N23 Neutral Grey"));
            Add(new Color3(12437445u, "N24 Silver Grey"));
            Add(new Color3(11248792u, "N25 Birch Grey"));
            Add(new Color3(9343618u, "N32 Green Grey"));
            Add(new Color3(11316653u, "N33 Lightbox Grey"));
            Add(new Color3(10921889u, "N35 Light Grey"));
            Add(new Color3(10063736u, "N41 Oyster"));
            Add(new Color3(8753032u, "N42 Storm Grey"));
            Add(new Color3(10066329u, "N43 Pipeline Grey"));
            Add(new Color3(7763833u, "N44 Bridge Grey"));
            Add(new Color3(9605000u, "N45 Koala Grey"));
            Add(new Color3(7502455u, "N52 Mid Grey"));
            Add(new Color3(8160648u, "N53 Blue Grey"));
            Add(new Color3(5790819u, "N54 Basalt"));
            Add(new Color3(6184024u, "N55 Lead Grey"));
            Add(new Color3(2763308u, "N61 Black"));
            Add(new Color3(5857380u, "N63 Pewter"));
            Add(new Color3(4936281u, "N64 Dark Grey"));
            Add(new Color3(4540234u, "N65 Graphite Grey"));
            // The P block runs from P11 to P52, after the last N entry (N65) and before R11.
            Add(new Color3(8072008u, "P11 Magenta"));
            Add(new Color3(8734331u, "P12 Purple"));
            Add(new Color3(6109793u, "P13 Violet"));
            Add(new Color3(4997494u, "P14 Blueberry"));
            Add(new Color3(14924733u, "P21 Sunset Pink"));
            Add(new Color3(8608125u, "P22 Cyclamen"));
            Add(new Color3(10919857u, "P23 Lilac"));
            Add(new Color3(7954321u, "P24 Jackaranda"));
            Add(new Color3(14401212u, "P31 Dusty Pink"));
            Add(new Color3(13745353u, "P33 Ribbon Pink"));
            Add(new Color3(12933763u, "P41 Erica Pink"));
            Add(new Color3(10511732u, "P42 Mulberry"));
            Add(new Color3(7695761u, "P43 Wisteria"));
            Add(new Color3(7224651u, "P52 Plum"));
            // The R block, from R11 to R65, is the longest run after B, G and N. Its position
            // still follows only the letter order of the prefix, not any grouping by value.
            Add(new Color3(13518890u, "R11 International Orange"));
            Add(new Color3(13449514u, "R12 Scarlet"));
            Add(new Color3(12202283u, "R13 Signal Red"));
            Add(new Color3(11150377u, "R14 Waratah"));
            Add(new Color3(10363945u, "R15 Crimson"));
            Add(new Color3(15296855u, "R21 Tangerine"));
            Add(new Color3(14170669u, "R22 Homebush Red"));
            Add(new Color3(13389912u, "R23 Lollipop"));
            Add(new Color3(11807018u, "R24 Strawberry"));
            Add(new Color3(15241628u, "R25 Rose Pink"));
            Add(new Color3(15917528u, "R32 Apple Blossom"));
            Add(new Color3(15260372u, "R33 Ghost Gum"));
            // R34 Mushroom and Y65 Mushroom share a common name but have different codes and
            // values (14139574 and 10719873). The code at the front of the label is the only part
            // that tells these two labels apart.
            Add(new Color3(14139574u, "R34 Mushroom"));
            Add(new Color3(13462897u, "R35 Deep Rose"));
            Add(new Color3(16374203u, "R41 Shell Pink"));
            Add(new Color3(14259833u, "R42 Salmon Pink"));
            Add(new Color3(13657935u, "R43 Red Dust"));
            Add(new Color3(10586241u, "R44 Possum"));
            Add(new Color3(9387612u, "R45 Ruby"));
            Add(new Color3(14785422u, "R51 Burnt Pink"));
            Add(new Color3(10505270u, "R52 Terracotta"));
            Add(new Color3(9257784u, "R53 Red Gum"));
            Add(new Color3(8728369u, "R54 Raspberry"));
            Add(new Color3(6760749u, "R55 Claret"));
            Add(new Color3(7812907u, "R62 Venetian Red"));
            Add(new Color3(6697780u, "R63 Red Oxide"));
            Add(new Color3(5516843u, "R64 Deep Indian Red"));
            Add(new Color3(4139836u, "R65 Maroon"));
            // T11 carries 26264, the smallest value in this list. As with every entry, this
            // constructor enforces no minimum or maximum on the value.
            Add(new Color3(26264u, "T11 Tropical Blue"));
            Add(new Color3(27764u, "T12 Diamantia"));
            Add(new Color3(1069396u, "T14 Malachite"));
            Add(new Color3(624007u, "T15 Turquoise"));
            Add(new Color3(3508114u, "T22 Oriental Blue"));
            Add(new Color3(4358014u, "T24 Blue Jade"));
            Add(new Color3(7517105u, "T32 Huon Green"));
            Add(new Color3(10401458u, "T33 Smoke Blue"));
            Add(new Color3(7909026u, "T35 Green Ice"));
            Add(new Color3(6982280u, "T44 Blue Gum"));
            Add(new Color3(7708305u, "T45 Cootamundra"));
            Add(new Color3(2709096u, "T51 Mountain Blue"));
            Add(new Color3(2381668u, "T53 Peacock Blue"));
            Add(new Color3(1589070u, "T63 Teal"));
            // The X block runs from X11 to X65, between the last T entry (T63) and the Y block
            // that ends the list.
            Add(new Color3(13864771u, "X11 Butterscotch"));
            Add(new Color3(14515738u, "X12 Pumpkin"));
            Add(new Color3(15564565u, "X13 Marigold"));
            Add(new Color3(14963751u, "X14 Mandarin"));
            Add(new Color3(14904363u, "X15 Orange"));
            Add(new Color3(14328927u, "X21 Pale Ochre"));
            Add(new Color3(16165457u, "X22 Saffron"));
            Add(new Color3(16692589u, "X23 Apricot"));
            Add(new Color3(16157003u, "X24 Rockmelon"));
            Add(new Color3(15451797u, "X31 Raffia"));
            Add(new Color3(15851198u, "X32 Magnolia"));
            Add(new Color3(15984596u, "X33 Warm White"));
            Add(new Color3(14009518u, "X34 Driftwood"));
            Add(new Color3(12749380u, "X41 Buff"));
            Add(new Color3(14596754u, "X42 Biscuit"));
            Add(new Color3(13216396u, "X43 Beige"));
            Add(new Color3(11305581u, "X45 Cinnamon"));
            Add(new Color3(9396018u, "X51 Tan"));
            Add(new Color3(11368776u, "X52 Coffee"));
            Add(new Color3(9590313u, "X53 Golden Tan"));
            Add(new Color3(6833452u, "X54 Brown"));
            Add(new Color3(7751730u, "X55 Nut Brown"));
            Add(new Color3(7232850u, "X61 Wombat"));
            // 7232850 is the same value given for X61 Wombat on the line above. X61 and X62
            // therefore enter the palette as two entries with equal values and different labels.
            Add(new Color3(7232850u, "X62 Dark Earth"));
            Add(new Color3(4471606u, "X63 Ironbark"));
            Add(new Color3(4864817u, "X64 Chocolate"));
            Add(new Color3(5191469u, "X65 Dark Brown"));
            // Y is the last prefix in the list. Its entries run from Y11 to Y66 and close the
            // constructor.
            Add(new Color3(15187217u, "Y11 Canary"));
            Add(new Color3(15249153u, "Y12 Wattle"));
            Add(new Color3(16559617u, "Y13 Vivid Yellow"));
            Add(new Color3(16098817u, "Y14 Golden Yellow"));
            Add(new Color3(16754441u, "Y15 Sunflower"));
            Add(new Color3(14650393u, "Y16 Inca Gold"));
            Add(new Color3(16109403u, "Y21 Primrose"));
            Add(new Color3(15716956u, "Y22 Custard"));
            Add(new Color3(14732609u, "Y23 Buttercup"));
            Add(new Color3(14928002u, "Y24 Straw"));
            Add(new Color3(15976808u, "Y25 Deep Cream"));
            Add(new Color3(16565530u, "Y26 Homebush Gold"));
            Add(new Color3(14934989u, "Y31 Lily Green"));
            Add(new Color3(15130526u, "Y32 Flummery"));
            Add(new Color3(16118734u, "Y33 Pale Primrose"));
            Add(new Color3(15721406u, "Y34 Cream"));
            Add(new Color3(15854037u, "Y35 Off White"));
            Add(new Color3(9335846u, "Y41 Olive Yellow"));
            Add(new Color3(12886830u, "Y42 Mustard"));
            Add(new Color3(13945251u, "Y43 Parchment"));
            Add(new Color3(14467467u, "Y44 Sand"));
            Add(new Color3(15061159u, "Y45 Manilla"));
            Add(new Color3(6905150u, "Y51 Bronze Olive"));
            Add(new Color3(12494963u, "Y52 Chamois"));
            Add(new Color3(14008206u, "Y53 Sandstone"));
            Add(new Color3(13282946u, "Y54 Oatmeal"));
            Add(new Color3(12360041u, "Y55 Deep Stone"));
            Add(new Color3(13219742u, "Y56 Merino"));
            Add(new Color3(4671291u, "Y61 Black Olive"));
            Add(new Color3(12363100u, "Y62 Sugar Cane"));
            Add(new Color3(8546371u, "Y63 Khaki"));
            Add(new Color3(10719873u, "Y65 Mushroom"));
            // Y66 is the last of the 205 Add calls. When the constructor returns, the palette
            // holds every entry listed above, in this order.
            Add(new Color3(5721669u, "Y66 Mudstone"));
        }

    }

}
