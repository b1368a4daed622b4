/*
 * Fills a palette with the BS 381 colors. The constructor sets the inherited Name and Description,
 * then calls Add once per color with a Color3 built from a uint literal and a label. The 119
 * entries sit in six commented blocks (blues, greens, yellows, browns, reds, grays). Across the
 * whole list they run in ascending code number, from 101 to 797. No value is computed or checked
 * here, and every instance of this sealed class gets the same list in the same order.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
    /// <summary>
    /// An sRGB-based color palette implementation whose colors correspond to the standard colors from British Standards
    /// for colors BS 381 (Colors for railway signals, warning notices and other purposes).
    /// </summary>
    public sealed class ColorPaletteBS381 : ColorPaletteBase
    {

        /// <summary>
        /// Creates a new <see cref="ColorPaletteBS381"/>.
        /// </summary>
        public ColorPaletteBS381()
        {

            // Define the palette's metadata...
            Name = "BS 381";
            // These are inherited members set before any color is added. Every instance of this
            // class therefore carries the same name and description alongside its color list.
            Description = "British Standards for colors BS 381.";

            // ... and the palette's colors.

            // Blues:
            Add(new Color3(9748396u, "101 Sky blue"));
            // Each label is the three-digit BS 381 code, a space and the name, so the code stays
            // readable at the front of the string.
            Add(new Color3(6001297u, "102 Turquoise blue"));
            Add(new Color3(3893369u, "103 Peacock blue"));
            Add(new Color3(2510206u, "104 Azure blue"));
            Add(new Color3(2043991u, "105 Oxford blue"));
            Add(new Color3(2762813u, "106 Royal blue"));
            Add(new Color3(3830697u, "107 Strong blue"));
            Add(new Color3(1521273u, "108 Aircraft blue"));
            // Alternative names share one label, joined by " / ", rather than becoming separate
            // Add calls. Each code therefore produces exactly one entry.
            Add(new Color3(1857152u, "109 Middle blue / Anchusa"));
            Add(new Color3(2899573u, "110 Roundel blue"));
            Add(new Color3(9225659u, "111 "));
            Add(new Color3(7908802u, "112 Arctic blue / Fiesta Blue"));
            Add(new Color3(4155517u, "113 Deep saxe blue"));
            Add(new Color3(2050913u, "114 Rail blue"));
            Add(new Color3(6260929u, "115 Cobalt blue"));
            // After 115 the codes jump to 166, 172, 174 and 175. The blues block keeps ascending
            // numeric order but does not use consecutive numbers.
            Add(new Color3(2381999u, "166 French blue"));
            Add(new Color3(10995435u, "172 Pale roundel blue"));
            Add(new Color3(6594730u, "174 "));
            Add(new Color3(5210565u, "175 Light French blue"));

            // Greens:
            Add(new Color3(12306853u, "210 Sky"));
            Add(new Color3(12376208u, "216 Eau de Nil"));
            Add(new Color3(9879397u, "217 Sea green"));
            Add(new Color3(6916935u, "218 Grass green"));
            Add(new Color3(4937513u, "220 Olive green"));
            Add(new Color3(5274938u, "221 Brilliant green"));
            Add(new Color3(6975537u, "222 Light bronze green"));
            Add(new Color3(4805178u, "223 Middle bronze green"));
            Add(new Color3(4081200u, "224 Deep bronze green"));
            Add(new Color3(4221480u, "225 Light Brunswick green"));
            Add(new Color3(3363643u, "226 Mid Brunswick green"));
            Add(new Color3(2442290u, "227 Deep Brunswick green"));
            Add(new Color3(4361060u, "228 Emerald green / Viridian"));
            Add(new Color3(5198401u, "241 Dark green"));
            Add(new Color3(4494430u, "262 Bold green"));
            Add(new Color3(4680268u, "267 Deep chrome green / Traffic green"));
            Add(new Color3(9422483u, "275 Opaline green"));
            Add(new Color3(8885850u, "278 Light olive green"));
            Add(new Color3(6859639u, "280 Verdigris green"));
            Add(new Color3(5270354u, "282 Forest green"));
            Add(new Color3(8294254u, "283 Aircraft grey green"));
            Add(new Color3(7040858u, "284 Spruce green"));
            Add(new Color3(6249547u, "285 NATO green"));
            Add(new Color3(5198136u, "298 Olive drab"));

            // Yellows:
            Add(new Color3(16706564u, "309 Canary yellow"));
            Add(new Color3(16709987u, "310 Primrose"));
            Add(new Color3(16709994u, "315 Grapefruit"));
            Add(new Color3(10384185u, "320 Light brown"));
            Add(new Color3(4999740u, "337 Very dark drab"));
            Add(new Color3(8088399u, "350 Dark earth"));
            Add(new Color3(16575894u, "352 Pale cream"));
            Add(new Color3(16642170u, "353 Deep cream"));
            Add(new Color3(16636166u, "355 Lemon"));
            Add(new Color3(16566280u, "356 Golden yellow"));
            Add(new Color3(16173168u, "358 Light buff"));
            Add(new Color3(14396496u, "359 Middle buff"));
            Add(new Color3(13941117u, "361 Light stone"));
            Add(new Color3(16639750u, "363 Bold yellow"));
            Add(new Color3(16052413u, "365 Vellum"));
            Add(new Color3(16115617u, "366 Light beige"));
            Add(new Color3(16709311u, "367 Manilla"));
            Add(new Color3(16706472u, "369 Biscuit"));
            Add(new Color3(12297098u, "380 Camouflage desert sand"));
            Add(new Color3(15654821u, "384 Light straw"));
            Add(new Color3(14995347u, "388 Beige"));
            Add(new Color3(11708296u, "389 Camouflage beige"));

            // Browns:
            Add(new Color3(7623727u, "411 Middle brown"));
            Add(new Color3(6046254u, "412 Dark brown"));
            Add(new Color3(11037737u, "414 Golden brown"));
            Add(new Color3(11047287u, "420 Dark camouflage desert sand"));
            Add(new Color3(8674125u, "435 Camouflage red"));
            Add(new Color3(5655367u, "436 Dark camouflage brown"));

            // Reds:
            Add(new Color3(10900289u, "444 Terracotta"));
            Add(new Color3(8602155u, "445 Venetian red"));
            Add(new Color3(7816240u, "446 Red oxide"));
            Add(new Color3(15970955u, "447 Salmon pink"));
            Add(new Color3(6766650u, "448 Deep Indian red"));
            Add(new Color3(6896447u, "449 Light purple brown"));
            Add(new Color3(6370105u, "452 Dark crimson"));
            Add(new Color3(16506582u, "453 Shell pink"));
            Add(new Color3(15245730u, "454 Pale roundel red"));
            Add(new Color3(12422998u, "460 Deep Buff"));
            Add(new Color3(7944498u, "473 Gulf red"));
            Add(new Color3(9263937u, "489 Leaf brown"));
            Add(new Color3(5851454u, "499 Service brown"));
            Add(new Color3(14496800u, "537 Signal red"));
            Add(new Color3(12852258u, "538 Post office red / Cherry"));
            Add(new Color3(13770283u, "539 Currant red"));
            Add(new Color3(9116210u, "540 Crimson"));
            Add(new Color3(4660001u, "541 Maroon"));
            Add(new Color3(9973079u, "542 Ruby"));
            Add(new Color3(15696926u, "557 Light orange"));
            Add(new Color3(14497060u, "564 Bold red"));
            Add(new Color3(16489478u, "568 Apricot"));
            Add(new Color3(14964003u, "592 International orange"));
            Add(new Color3(15878166u, "593 Rail red / Azo orange"));

            // Grays:
            Add(new Color3(10529194u, "626 Camouflage grey"));
            Add(new Color3(12501176u, "627 Light aircraft grey"));
            Add(new Color3(8029067u, "629 Dark camouflage grey"));
            Add(new Color3(10857880u, "630 French grey"));
            Add(new Color3(10136223u, "631 Light grey"));
            Add(new Color3(7042167u, "632 Dark admiralty grey"));
            Add(new Color3(4344915u, "633 RAF blue-grey"));
            Add(new Color3(7303780u, "634 Slate"));
            Add(new Color3(5397333u, "635 Lead"));
            Add(new Color3(6256258u, "636 PRU blue"));
            Add(new Color3(9345948u, "637 Medium sea grey"));
            Add(new Color3(7107447u, "638 Dark sea grey"));
            Add(new Color3(6714723u, "639 Light slate grey"));
            Add(new Color3(5661028u, "640 Extra dark sea grey"));
            Add(new Color3(2632495u, "642 Night"));
            Add(new Color3(5133141u, "671 Middle graphite"));
            Add(new Color3(11122617u, "676 Light weatherwork grey"));
            Add(new Color3(6778742u, "677 Dark weatherwork grey"));
            Add(new Color3(8098723u, "692 Smoke grey"));
            Add(new Color3(8950157u, "693 Aircraft grey"));
            Add(new Color3(9476754u, "694 Dove grey"));
            Add(new Color3(11981772u, "697 Light admiralty grey"));
            Add(new Color3(7228021u, "796 Dark violet"));
            // 797 Light violet is the last of the 119 Add calls. When the constructor returns, the
            // palette holds every entry above in this order.
            Add(new Color3(13215950u, "797 Light violet"));

        }

    }

}
