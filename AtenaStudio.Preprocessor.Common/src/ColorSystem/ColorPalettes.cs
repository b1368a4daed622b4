/*
 * Builds two fixed colour palettes as sealed subclasses of ColorPaletteBase, and each one fills
 * itself entirely inside its parameterless constructor. Both constructors first set the inherited
 * Name and Description and then call the inherited Add once per entry. Each call passes a Color3
 * built from a 24-bit 0xRRGGBB integer and a label. The descriptive palette makes 267 Add calls
 * with hue-family names. The web palette makes 218 calls whose labels repeat the value as
 * "#RRGGBB", and four of those values are passed twice. The Add calls run in source order, and the
 * two classes share no state.
 */
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem
{
   /// <summary>
   /// A fixed palette of descriptive colour names, built entirely in the constructor. Each entry
   /// pairs a 24-bit value written as 0xRRGGBB with its name. For example, 0xBE0032 is red 190,
   /// green 0 and blue 50.
   /// </summary>
   public sealed class ColorPaletteNBS : ColorPaletteBase
   {
      /// <summary>
      /// The entries are added in hue-family order: pinks, reds, oranges, browns, yellows, olives,
      /// greens, blues, violets and purples, and then the neutral grays last. Within a family the
      /// order runs roughly from vivid to blackish. New entries placed in their family keep that
      /// grouping in Add order.
      /// </summary>
      public ColorPaletteNBS()
      {
         // The name and description are set before any Add call, so they are already in place
         // while the palette is being filled.
         this.Name = "ISCC-NBS";
         // Name and Description are the only members assigned directly here. Neither class
         // declares fields of its own, so all palette state lives in ColorPaletteBase and reaches
         // it through these properties and Add.
         this.Description = "ISCC-NBS is a system for color names based on a set of 12 color terms and a small set of adjectives..";

			// Names are written as modifiers followed by a hue, such as "Vivid Pink". Every name
			// in this list is distinct, so a name identifies at most one entry here.
			Add(new Color3(0xFFB5BA, "Vivid Pink"));
			// Each literal splits into three bytes. 0xEA9399 is red 234, green 147 and blue 153,
			// so Strong Pink sits lower in all three channels than Vivid Pink just above it, at
			// 255, 181 and 186.
			Add(new Color3(0xEA9399, "Strong Pink"));
			Add(new Color3(0xE4717A, "Deep Pink"));
			Add(new Color3(0xF9CCCA, "Light Pink"));
			Add(new Color3(0xDEA5A4, "Moderate Pink"));
			Add(new Color3(0xC08081, "Dark Pink"));
			Add(new Color3(0xEAD8D7, "Pale Pink"));
			// Grayish entries keep their channels closer together. Grayish Pink 0xC4AEAD is 196,
			// 174 and 173, a spread of 23 between its highest and lowest channel, against 74 for
			// Vivid Pink (255 minus 181).
			Add(new Color3(0xC4AEAD, "Grayish Pink"));
			// Near-neutral tints such as "Pinkish White" and "Pinkish Gray" sit at the end of
			// their hue family rather than with the plain grays at the bottom.
			Add(new Color3(0xEAE3E1, "Pinkish White"));
			// Pinkish Gray 0xC1B6B3 is 193, 182 and 179, a spread of only 14. It comes close to
			// the plain Light Gray 0xB9B8B5 near the end of the list, which spreads by 4 (185,
			// 184, 181).
			Add(new Color3(0xC1B6B3, "Pinkish Gray"));
			// The red family starts here. Its entries run from Vivid through Very Deep and Very
			// Dark to the grayish forms, then close with Blackish Red and the reddish gray and
			// black entries.
			Add(new Color3(0xBE0032, "Vivid Red"));
			Add(new Color3(0xBC3F4A, "Strong Red"));
			Add(new Color3(0x841B2D, "Deep Red"));
			Add(new Color3(0x5C0923, "Very Deep Red"));
			// Moderate Red follows Very Deep Red, so the modifiers do not run strictly from light
			// to dark. 0xAB4E52 (171, 78, 82) is lighter in every channel than 0x5C0923 (92, 9,
			// 35) just above it.
			Add(new Color3(0xAB4E52, "Moderate Red"));
			Add(new Color3(0x722F37, "Dark Red"));
			Add(new Color3(0x3F1728, "Very Dark Red"));
			Add(new Color3(0xAD8884, "Light Grayish Red"));
			Add(new Color3(0x905D5D, "Grayish Red"));
			Add(new Color3(0x543D3F, "Dark Grayish Red"));
			// Blackish Red 0x2E1D21 (46, 29, 33) and Reddish Black 0x282022 (40, 32, 34) differ
			// only in word order. The second has the smaller channel spread, 8 against 17.
			Add(new Color3(0x2E1D21, "Blackish Red"));
			Add(new Color3(0x8F817F, "Reddish Gray"));
			Add(new Color3(0x5C504F, "Dark Reddish Gray"));
			Add(new Color3(0x282022, "Reddish Black"));
			// The yellowish pinks follow the reds instead of sitting with the pinks at the top, so
			// entries sharing a final word are not contiguous. A search for every "Pink" entry
			// must look past this position.
			Add(new Color3(0xFFB7A5, "Vivid Yellowish Pink"));
			Add(new Color3(0xF99379, "Strong Yellowish Pink"));
			// Deep Yellowish Pink 0xE66721 is 230, 103 and 33, with a blue channel far below
			// Strong Yellowish Pink 0xF99379 just above it, at 249, 147 and 121.
			Add(new Color3(0xE66721, "Deep Yellowish Pink"));
			Add(new Color3(0xF4C2C2, "Light Yellowish Pink"));
			Add(new Color3(0xD9A6A9, "Moderate Yellowish Pink"));
			Add(new Color3(0xC48379, "Dark Yellowish Pink"));
			Add(new Color3(0xECD5C5, "Pale Yellowish Pink"));
			Add(new Color3(0xC7ADA3, "Grayish Yellowish Pink"));
			Add(new Color3(0xC2AC99, "Brownish Pink"));
			// The reddish oranges come next, then the reddish browns from 0x882D17. Neither group
			// has a Very form, and only the brown group has Light entries.
			Add(new Color3(0xE25822, "Vivid Reddish Orange"));
			Add(new Color3(0xD9603B, "Strong Reddish Orange"));
			Add(new Color3(0xAA381E, "Deep Reddish Orange"));
			Add(new Color3(0xCB6D51, "Moderate Reddish Orange"));
			Add(new Color3(0x9E4732, "Dark Reddish Orange"));
			Add(new Color3(0xB4745E, "Grayish Reddish Orange"));
			Add(new Color3(0x882D17, "Strong Reddish Brown"));
			// Deep Reddish Brown 0x56070C is 86, 7 and 12, so nearly all of its value is in the
			// red channel.
			Add(new Color3(0x56070C, "Deep Reddish Brown"));
			Add(new Color3(0xA87C6D, "Light Reddish Brown"));
			Add(new Color3(0x79443B, "Moderate Reddish Brown"));
			Add(new Color3(0x3E1D1E, "Dark Reddish Brown"));
			Add(new Color3(0x977F73, "Light Grayish Reddish Brown"));
			Add(new Color3(0x674C47, "Grayish Reddish Brown"));
			Add(new Color3(0x43302E, "Dark Grayish Reddish Brown"));
			// The oranges introduce the Brilliant modifier, which the pink and red groups above do
			// not use. Brilliant Orange 0xFD943F is 253, 148 and 63.
			Add(new Color3(0xF38400, "Vivid Orange"));
			Add(new Color3(0xFD943F, "Brilliant Orange"));
			Add(new Color3(0xED872D, "Strong Orange"));
			Add(new Color3(0xBE6516, "Deep Orange"));
			Add(new Color3(0xFAB57F, "Light Orange"));
			Add(new Color3(0xD99058, "Moderate Orange"));
			// Brownish Orange closes the orange group. The plain browns that follow end with the
			// brownish grays and Brownish Black.
			Add(new Color3(0xAE6938, "Brownish Orange"));
			Add(new Color3(0x80461B, "Strong Brown"));
			Add(new Color3(0x593319, "Deep Brown"));
			Add(new Color3(0xA67B5B, "Light Brown"));
			Add(new Color3(0x6F4E37, "Moderate Brown"));
			Add(new Color3(0x422518, "Dark Brown"));
			Add(new Color3(0x958070, "Light Grayish Brown"));
			Add(new Color3(0x635147, "Grayish Brown"));
			Add(new Color3(0x3E322C, "Dark Grayish Brown"));
			// Light Brownish Gray and Brownish Gray belong to the brown group. They sit between
			// the plain browns and the orange yellows, not with the neutrals at the end.
			Add(new Color3(0x8E8279, "Light Brownish Gray"));
			// Brownish Gray 0x5B504F (91, 80, 79) differs from Dark Reddish Gray 0x5C504F (92, 80,
			// 79) higher up by one unit in red only. Any comparison by value has to tell these two
			// names apart on that single unit.
			Add(new Color3(0x5B504F, "Brownish Gray"));
			Add(new Color3(0x28201C, "Brownish Black"));
			// The orange yellows start here, followed at 0x996515 by the yellowish browns.
			Add(new Color3(0xF6A600, "Vivid Orange Yellow"));
			Add(new Color3(0xFFC14F, "Brilliant Orange Yellow"));
			Add(new Color3(0xEAA221, "Strong Orange Yellow"));
			Add(new Color3(0xC98500, "Deep Orange Yellow"));
			Add(new Color3(0xFBC97F, "Light Orange Yellow"));
			Add(new Color3(0xE3A857, "Moderate Orange Yellow"));
			Add(new Color3(0xBE8A3D, "Dark Orange Yellow"));
			Add(new Color3(0xFAD6A5, "Pale Orange Yellow"));
			Add(new Color3(0x996515, "Strong Yellowish Brown"));
			Add(new Color3(0x654522, "Deep Yellowish Brown"));
			Add(new Color3(0xC19A6B, "Light Yellowish Brown"));
			Add(new Color3(0x826644, "Moderate Yellowish Brown"));
			Add(new Color3(0x4B3621, "Dark Yellowish Brown"));
			Add(new Color3(0xAE9B82, "Light Grayish Yellowish Brown"));
			Add(new Color3(0x7E6D5A, "Grayish Yellowish Brown"));
			Add(new Color3(0x483C32, "Dark Grayish Yellowish Brown"));
			// These are the plain yellows. Vivid Yellow 0xF3C300 is 243, 195 and 0, while Strong
			// Yellow 0xD4AF37 (212, 175, 55) is lower in red and green but higher in blue.
			Add(new Color3(0xF3C300, "Vivid Yellow"));
			Add(new Color3(0xFADA5E, "Brilliant Yellow"));
			Add(new Color3(0xD4AF37, "Strong Yellow"));
			Add(new Color3(0xAF8D13, "Deep Yellow"));
			Add(new Color3(0xF8DE7E, "Light Yellow"));
			Add(new Color3(0xC9AE5D, "Moderate Yellow"));
			Add(new Color3(0xAB9144, "Dark Yellow"));
			Add(new Color3(0xF3E5AB, "Pale Yellow"));
			Add(new Color3(0xC2B280, "Grayish Yellow"));
			Add(new Color3(0xA18F60, "Dark Grayish Yellow"));
			// Yellowish White 0xF0EAD6 and Yellowish Gray close the yellow group, in the same way
			// the pinkish tints close the pink group.
			Add(new Color3(0xF0EAD6, "Yellowish White"));
			Add(new Color3(0xBFB8A5, "Yellowish Gray"));
			// The olive browns come between the yellows and the greenish yellows.
			Add(new Color3(0x967117, "Light Olive Brown"));
			Add(new Color3(0x6C541E, "Moderate Olive Brown"));
			Add(new Color3(0x3B3121, "Dark Olive Brown"));
			// These are the greenish yellows. Vivid Greenish Yellow 0xDCD300 is 220, 211 and 0, so
			// red is still slightly above green.
			Add(new Color3(0xDCD300, "Vivid Greenish Yellow"));
			Add(new Color3(0xE9E450, "Brilliant Greenish Yellow"));
			Add(new Color3(0xBEB72E, "Strong Greenish Yellow"));
			Add(new Color3(0x9B9400, "Deep Greenish Yellow"));
			Add(new Color3(0xEAE679, "Light Greenish Yellow"));
			Add(new Color3(0xB9B459, "Moderate Greenish Yellow"));
			Add(new Color3(0x98943E, "Dark Greenish Yellow"));
			Add(new Color3(0xEBE8A4, "Pale Greenish Yellow"));
			Add(new Color3(0xB9B57D, "Grayish Greenish Yellow"));
			// The olives run Light, Moderate and Dark, then the grayish and gray forms, and end
			// with Olive Black 0x25241D (37, 36, 29).
			Add(new Color3(0x867E36, "Light Olive"));
			Add(new Color3(0x665D1E, "Moderate Olive"));
			Add(new Color3(0x403D21, "Dark Olive"));
			Add(new Color3(0x8C8767, "Light Grayish Olive"));
			Add(new Color3(0x5B5842, "Grayish Olive"));
			Add(new Color3(0x363527, "Dark Grayish Olive"));
			Add(new Color3(0x8A8776, "Light Olive Gray"));
			Add(new Color3(0x57554C, "Olive Gray"));
			Add(new Color3(0x25241D, "Olive Black"));
			// These are the yellow greens. 0x8DB600 is 141, 182 and 0, with green now clearly
			// above red.
			Add(new Color3(0x8DB600, "Vivid Yellow Green"));
			Add(new Color3(0xBDDA57, "Brilliant Yellow Green"));
			Add(new Color3(0x7E9F2E, "Strong Yellow Green"));
			Add(new Color3(0x467129, "Deep Yellow Green"));
			Add(new Color3(0xC9DC89, "Light Yellow Green"));
			Add(new Color3(0x8A9A5B, "Moderate Yellow Green"));
			// Pale Yellow Green 0xDADFB7 is 218, 223 and 183, so green is only five above red.
			Add(new Color3(0xDADFB7, "Pale Yellow Green"));
			Add(new Color3(0x8F9779, "Grayish Yellow Green"));
			// These are the olive greens. Deep Olive Green 0x232F00 is 35, 47 and 0.
			Add(new Color3(0x404F00, "Strong Olive Green"));
			Add(new Color3(0x232F00, "Deep Olive Green"));
			Add(new Color3(0x4A5D23, "Moderate Olive Green"));
			Add(new Color3(0x2B3D26, "Dark Olive Green"));
			Add(new Color3(0x515744, "Grayish Olive Green"));
			Add(new Color3(0x31362B, "Dark Grayish Olive Green"));
			// The yellowish greens add Very Deep, Very Light and Very Dark forms to the modifier
			// set.
			Add(new Color3(0x27A64C, "Vivid Yellowish Green"));
			Add(new Color3(0x83D37D, "Brilliant Yellowish Green"));
			Add(new Color3(0x44944A, "Strong Yellowish Green"));
			// A literal with zero red, such as 0x00622D, is still written with six digits. The
			// leading zeros add nothing, so the integer is 25133, with green 98 and blue 45.
			Add(new Color3(0x00622D, "Deep Yellowish Green"));
			Add(new Color3(0x003118, "Very Deep Yellowish Green"));
			Add(new Color3(0xB6E5AF, "Very Light Yellowish Green"));
			Add(new Color3(0x93C592, "Light Yellowish Green"));
			Add(new Color3(0x679267, "Moderate Yellowish Green"));
			Add(new Color3(0x355E3B, "Dark Yellowish Green"));
			Add(new Color3(0x173620, "Very Dark Yellowish Green"));
			// These are the plain greens. Vivid Green 0x008856 (0, 136, 86) is darker in every
			// channel than Brilliant Green 0x3EB489 (62, 180, 137) just after it.
			Add(new Color3(0x008856, "Vivid Green"));
			Add(new Color3(0x3EB489, "Brilliant Green"));
			Add(new Color3(0x007959, "Strong Green"));
			Add(new Color3(0x00543D, "Deep Green"));
			Add(new Color3(0x8ED1B2, "Very Light Green"));
			Add(new Color3(0x6AAB8E, "Light Green"));
			Add(new Color3(0x3B7861, "Moderate Green"));
			Add(new Color3(0x1B4D3E, "Dark Green"));
			Add(new Color3(0x1C352D, "Very Dark Green"));
			// Here the Very Pale and Pale forms come after Very Dark, and then the grayish and
			// blackish forms close the chromatic greens.
			Add(new Color3(0xC7E6D7, "Very Pale Green"));
			Add(new Color3(0x8DA399, "Pale Green"));
			Add(new Color3(0x5E716A, "Grayish Green"));
			Add(new Color3(0x3A4B47, "Dark Grayish Green"));
			Add(new Color3(0x1A2421, "Blackish Green"));
			// Greenish White through Greenish Black are the five neutral tints of the green group,
			// running from 0xDFEDE8 down to 0x1E2321.
			Add(new Color3(0xDFEDE8, "Greenish White"));
			Add(new Color3(0xB2BEB5, "Light Greenish Gray"));
			Add(new Color3(0x7D8984, "Greenish Gray"));
			Add(new Color3(0x4E5755, "Dark Greenish Gray"));
			Add(new Color3(0x1E2321, "Greenish Black"));
			// These are the bluish greens. Vivid Bluish Green 0x008882 is 0, 136 and 130, so blue
			// is almost level with green.
			Add(new Color3(0x008882, "Vivid Bluish Green"));
			Add(new Color3(0x00A693, "Brilliant Bluish Green"));
			Add(new Color3(0x007A74, "Strong Bluish Green"));
			Add(new Color3(0x00443F, "Deep Bluish Green"));
			Add(new Color3(0x96DED1, "Very Light Bluish Green"));
			Add(new Color3(0x66ADA4, "Light Bluish Green"));
			Add(new Color3(0x317873, "Moderate Bluish Green"));
			Add(new Color3(0x004B49, "Dark Bluish Green"));
			Add(new Color3(0x002A29, "Very Dark Bluish Green"));
			// These are the greenish blues, where blue passes green. Vivid Greenish Blue 0x0085A1
			// is 0, 133 and 161.
			Add(new Color3(0x0085A1, "Vivid Greenish Blue"));
			Add(new Color3(0x239EBA, "Brilliant Greenish Blue"));
			Add(new Color3(0x007791, "Strong Greenish Blue"));
			// Within a family the order follows the modifier sequence, not brightness. Deep
			// Greenish Blue 0x2E8495 (46, 132, 149) is higher in each channel than Strong Greenish
			// Blue 0x007791 (0, 119, 145) just above it.
			Add(new Color3(0x2E8495, "Deep Greenish Blue"));
			Add(new Color3(0x9CD1DC, "Very Light Greenish Blue"));
			Add(new Color3(0x66AABC, "Light Greenish Blue"));
			Add(new Color3(0x367588, "Moderate Greenish Blue"));
			Add(new Color3(0x004958, "Dark Greenish Blue"));
			Add(new Color3(0x002E3B, "Very Dark Greenish Blue"));
			// These are the plain blues. Vivid Blue 0x00A1C2 is 0, 161 and 194.
			Add(new Color3(0x00A1C2, "Vivid Blue"));
			Add(new Color3(0x4997D0, "Brilliant Blue"));
			Add(new Color3(0x0067A5, "Strong Blue"));
			Add(new Color3(0x00416A, "Deep Blue"));
			Add(new Color3(0xA1CAF1, "Very Light Blue"));
			Add(new Color3(0x70A3CC, "Light Blue"));
			Add(new Color3(0x436B95, "Moderate Blue"));
			Add(new Color3(0x00304E, "Dark Blue"));
			// Very Pale Blue 0xBCD4E6 is 188, 212 and 230.
			Add(new Color3(0xBCD4E6, "Very Pale Blue"));
			Add(new Color3(0x91A3B0, "Pale Blue"));
			Add(new Color3(0x536878, "Grayish Blue"));
			Add(new Color3(0x36454F, "Dark Grayish Blue"));
			Add(new Color3(0x202830, "Blackish Blue"));
			// Bluish White 0xE9E9ED (233, 233, 237) differs from an equal-channel gray by 4 in
			// blue only.
			Add(new Color3(0xE9E9ED, "Bluish White"));
			Add(new Color3(0xB4BCC0, "Light Bluish Gray"));
			Add(new Color3(0x81878B, "Bluish Gray"));
			Add(new Color3(0x51585E, "Dark Bluish Gray"));
			Add(new Color3(0x202428, "Bluish Black"));
			// These are the purplish blues, where red rises above green. Vivid Purplish Blue
			// 0x30267A is 48, 38 and 122.
			Add(new Color3(0x30267A, "Vivid Purplish Blue"));
			Add(new Color3(0x6C79B8, "Brilliant Purplish Blue"));
			Add(new Color3(0x545AA7, "Strong Purplish Blue"));
			Add(new Color3(0x272458, "Deep Purplish Blue"));
			Add(new Color3(0xB3BCE2, "Very Light Purplish Blue"));
			Add(new Color3(0x8791BF, "Light Purplish Blue"));
			Add(new Color3(0x4E5180, "Moderate Purplish Blue"));
			Add(new Color3(0x252440, "Dark Purplish Blue"));
			Add(new Color3(0xC0C8E1, "Very Pale Purplish Blue"));
			Add(new Color3(0x8C92AC, "Pale Purplish Blue"));
			Add(new Color3(0x4C516D, "Grayish Purplish Blue"));
			// These are the violets. Very Light Violet 0xDCD0FF has its blue channel at the full
			// 255.
			Add(new Color3(0x9065CA, "Vivid Violet"));
			Add(new Color3(0x7E73B8, "Brilliant Violet"));
			Add(new Color3(0x604E97, "Strong Violet"));
			Add(new Color3(0x32174D, "Deep Violet"));
			Add(new Color3(0xDCD0FF, "Very Light Violet"));
			Add(new Color3(0x8C82B6, "Light Violet"));
			Add(new Color3(0x604E81, "Moderate Violet"));
			Add(new Color3(0x2F2140, "Dark Violet"));
			Add(new Color3(0xC4C3DD, "Very Pale Violet"));
			Add(new Color3(0x9690AB, "Pale Violet"));
			Add(new Color3(0x554C69, "Grayish Violet"));
			// These are the purples, and the list gains the Very Deep and Very Dark forms again.
			Add(new Color3(0x9A4EAE, "Vivid Purple"));
			Add(new Color3(0xD399E6, "Brilliant Purple"));
			Add(new Color3(0x875692, "Strong Purple"));
			Add(new Color3(0x602F6B, "Deep Purple"));
			Add(new Color3(0x401A4C, "Very Deep Purple"));
			Add(new Color3(0xD5BADB, "Very Light Purple"));
			Add(new Color3(0xB695C0, "Light Purple"));
			Add(new Color3(0x86608E, "Moderate Purple"));
			Add(new Color3(0x563C5C, "Dark Purple"));
			Add(new Color3(0x301934, "Very Dark Purple"));
			Add(new Color3(0xD6CADD, "Very Pale Purple"));
			Add(new Color3(0xAA98A9, "Pale Purple"));
			Add(new Color3(0x796878, "Grayish Purple"));
			Add(new Color3(0x50404D, "Dark Grayish Purple"));
			Add(new Color3(0x291E29, "Blackish Purple"));
			// Purplish White through Purplish Black are the neutral tints of the purple group,
			// ending at 0x242124 (36, 33, 36).
			Add(new Color3(0xE8E3E5, "Purplish White"));
			Add(new Color3(0xBFB9BD, "Light Purplish Gray"));
			Add(new Color3(0x8B8589, "Purplish Gray"));
			Add(new Color3(0x5D555B, "Dark Purplish Gray"));
			Add(new Color3(0x242124, "Purplish Black"));
			// These are the reddish purples. Vivid Reddish Purple 0x870074 is 135, 0 and 116, so
			// red is now above blue.
			Add(new Color3(0x870074, "Vivid Reddish Purple"));
			Add(new Color3(0x9E4F88, "Strong Reddish Purple"));
			Add(new Color3(0x702963, "Deep Reddish Purple"));
			Add(new Color3(0x54194E, "Very Deep Reddish Purple"));
			Add(new Color3(0xB784A7, "Light Reddish Purple"));
			Add(new Color3(0x915C83, "Moderate Reddish Purple"));
			Add(new Color3(0x5D3954, "Dark Reddish Purple"));
			Add(new Color3(0x341731, "Very Dark Reddish Purple"));
			Add(new Color3(0xAA8A9E, "Pale Reddish Purple"));
			Add(new Color3(0x836479, "Grayish Reddish Purple"));
			// The purplish pinks come after the purples and lead into the purplish reds, so the
			// hue order wraps back toward the pinks and reds at the top.
			Add(new Color3(0xFFC8D6, "Brilliant Purplish Pink"));
			Add(new Color3(0xE68FAC, "Strong Purplish Pink"));
			Add(new Color3(0xDE6FA1, "Deep Purplish Pink"));
			Add(new Color3(0xEFBBCC, "Light Purplish Pink"));
			Add(new Color3(0xD597AE, "Moderate Purplish Pink"));
			Add(new Color3(0xC17E91, "Dark Purplish Pink"));
			Add(new Color3(0xE8CCD7, "Pale Purplish Pink"));
			Add(new Color3(0xC3A6B1, "Grayish Purplish Pink"));
			// These are the purplish reds. Vivid Purplish Red 0xCE4676 is 206, 70 and 118.
			Add(new Color3(0xCE4676, "Vivid Purplish Red"));
			Add(new Color3(0xB3446C, "Strong Purplish Red"));
			Add(new Color3(0x78184A, "Deep Purplish Red"));
			Add(new Color3(0x54133B, "Very Deep Purplish Red"));
			Add(new Color3(0xA8516E, "Moderate Purplish Red"));
			Add(new Color3(0x673147, "Dark Purplish Red"));
			Add(new Color3(0x38152C, "Very Dark Purplish Red"));
			Add(new Color3(0xAF868E, "Light Grayish Purplish Red"));
			// Grayish Purplish Red is the last chromatic entry. Every Add after it is one of the
			// five plain neutrals.
			Add(new Color3(0x915F6D, "Grayish Purplish Red"));
			// The plain neutrals come last. "White" here is 0xF2F3F4, not 0xFFFFFF, and "Black" is
			// 0x222222, not 0x000000. Code that looks for pure white or black by value will not
			// find either entry in this palette.
			Add(new Color3(0xF2F3F4, "White"));
			// Light Gray 0xB9B8B5 (185, 184, 181) is not an equal-channel gray, because its
			// channels differ by up to 4.
			Add(new Color3(0xB9B8B5, "Light Gray"));
			// Medium Gray 0x848482 is 132, 132 and 130.
			Add(new Color3(0x848482, "Medium Gray"));
			// Dark Gray 0x555555 has all three channels equal at 85. Among the plain neutrals,
			// only this entry and Black have equal channels.
			Add(new Color3(0x555555, "Dark Gray"));
			// Black has 34 in each channel, and it is the 267th and last Add call of this
			// constructor.
			Add(new Color3(0x222222, "Black"));
   }
   }

   /// <summary>
   /// A palette of the web-safe colours, where each channel takes one of the six levels 0x00, 0x33,
   /// 0x66, 0x99, 0xCC and 0xFF (0, 51, 102, 153, 204 and 255). Each entry's name is its own value
   /// as "#" plus six uppercase hex digits, so the value and the name must be changed together.
   /// </summary>
   public sealed class ColorPaletteWeb : ColorPaletteBase
   {
      /// <summary>
      /// The four grays are added first, and the cube follows with red as the outer step, green as
      /// the middle step and blue as the innermost. For example, 0x3366CC follows 0x336699 and
      /// comes before 0x3366FF.
      /// </summary>
      public ColorPaletteWeb()
      {
         // The name and description are set before the entries are added, as in the other palette.
         this.Name = "Web Safe";
         // The \" escapes put literal double quotes into the stored text, so the description
         // begins with a quoted phrase.
         this.Description = "\"Web Safe Colors\" was suggested as a Web standard.";

         // These four grays appear again inside the cube below, at 0x333333, 0x666666, 0x999999
         // and 0xCCCCCC. Add therefore receives each of these values twice, and a lookup by value
         // or by name can match two entries.
         Add(new Color3(0x333333, "#333333"));
         // Level index k maps to 51 × k, so 0x66 is 102, which is level 2. Every value in this
         // palette combines three such levels.
         Add(new Color3(0x666666, "#666666"));
         Add(new Color3(0x999999, "#999999"));
         // 0xCCCCCC is level 4 in all three channels (204 = 51 × 4).
         Add(new Color3(0xCCCCCC, "#CCCCCC"));

         // This is the red 0x00 block. Blue runs through the six levels for each green level, so
         // each green row holds six entries. 0x000000 is not added here, so this block starts at
         // 0x000033.
         Add(new Color3(0x000033, "#000033"));
         // In the red 0x00 block an entry's place, counted from 0, is green level × 6 + blue level
         // − 1, because 0x000000 is missing. 0x000066 has green 0 and blue 2, which gives place 1.
         Add(new Color3(0x000066, "#000066"));
         Add(new Color3(0x000099, "#000099"));
         Add(new Color3(0x0000CC, "#0000CC"));
         Add(new Color3(0x0000FF, "#0000FF"));
         // 0x003300 begins the green 0x33 row. By that rule it is place 1 × 6 + 0 − 1 = 5, the
         // sixth Add in this block.
         Add(new Color3(0x003300, "#003300"));
         Add(new Color3(0x003333, "#003333"));
         Add(new Color3(0x003366, "#003366"));
         Add(new Color3(0x003399, "#003399"));
         Add(new Color3(0x0033CC, "#0033CC"));
         Add(new Color3(0x0033FF, "#0033FF"));
         Add(new Color3(0x006600, "#006600"));
         Add(new Color3(0x006633, "#006633"));
         Add(new Color3(0x006666, "#006666"));
         Add(new Color3(0x006699, "#006699"));
         Add(new Color3(0x0066CC, "#0066CC"));
         Add(new Color3(0x0066FF, "#0066FF"));
         Add(new Color3(0x009900, "#009900"));
         Add(new Color3(0x009933, "#009933"));
         Add(new Color3(0x009966, "#009966"));
         Add(new Color3(0x009999, "#009999"));
         Add(new Color3(0x0099CC, "#0099CC"));
         Add(new Color3(0x0099FF, "#0099FF"));
         Add(new Color3(0x00CC00, "#00CC00"));
         Add(new Color3(0x00CC33, "#00CC33"));
         Add(new Color3(0x00CC66, "#00CC66"));
         Add(new Color3(0x00CC99, "#00CC99"));
         Add(new Color3(0x00CCCC, "#00CCCC"));
         Add(new Color3(0x00CCFF, "#00CCFF"));
         // The last green row of this block runs from 0x00FF00 to 0x00FFFF. It finishes at place 5
         // × 6 + 5 − 1 = 34, the 35th and last entry of the block.
         Add(new Color3(0x00FF00, "#00FF00"));
         Add(new Color3(0x00FF33, "#00FF33"));
         Add(new Color3(0x00FF66, "#00FF66"));
         Add(new Color3(0x00FF99, "#00FF99"));
         Add(new Color3(0x00FFCC, "#00FFCC"));
         Add(new Color3(0x00FFFF, "#00FFFF"));

         // This is the red 0x33 block, with the same green-major and blue-minor layout: 6 green
         // levels by 6 blue levels, making 36 entries.
         Add(new Color3(0x330000, "#330000"));
         // Full blocks start at green 0 and blue 0, so here the place is just green level × 6 +
         // blue level. 0x330033 is place 1, and the block's first entry, 0x330000, is the 40th Add
         // call overall.
         Add(new Color3(0x330033, "#330033"));
         Add(new Color3(0x330066, "#330066"));
         Add(new Color3(0x330099, "#330099"));
         Add(new Color3(0x3300CC, "#3300CC"));
         Add(new Color3(0x3300FF, "#3300FF"));
         // 0x333300 starts the green 0x33 row at place 6. The 0x333333 that follows is place 7.
         Add(new Color3(0x333300, "#333300"));
         // The second Add of 0x333333 in this palette.
         Add(new Color3(0x333333, "#333333"));
         Add(new Color3(0x333366, "#333366"));
         Add(new Color3(0x333399, "#333399"));
         Add(new Color3(0x3333CC, "#3333CC"));
         Add(new Color3(0x3333FF, "#3333FF"));
         Add(new Color3(0x336600, "#336600"));
         Add(new Color3(0x336633, "#336633"));
         Add(new Color3(0x336666, "#336666"));
         Add(new Color3(0x336699, "#336699"));
         // As a worked place, 0x3366CC has green level 2 and blue level 4, so it is place 2 × 6 +
         // 4 = 16 in this block. After the 4 grays and 35 red-0 entries, that makes it the 56th
         // Add call overall.
         Add(new Color3(0x3366CC, "#3366CC"));
         Add(new Color3(0x3366FF, "#3366FF"));
         Add(new Color3(0x339900, "#339900"));
         Add(new Color3(0x339933, "#339933"));
         Add(new Color3(0x339966, "#339966"));
         Add(new Color3(0x339999, "#339999"));
         Add(new Color3(0x3399CC, "#3399CC"));
         Add(new Color3(0x3399FF, "#3399FF"));
         Add(new Color3(0x33CC00, "#33CC00"));
         Add(new Color3(0x33CC33, "#33CC33"));
         Add(new Color3(0x33CC66, "#33CC66"));
         Add(new Color3(0x33CC99, "#33CC99"));
         Add(new Color3(0x33CCCC, "#33CCCC"));
         Add(new Color3(0x33CCFF, "#33CCFF"));
         Add(new Color3(0x33FF00, "#33FF00"));
         Add(new Color3(0x33FF33, "#33FF33"));
         Add(new Color3(0x33FF66, "#33FF66"));
         Add(new Color3(0x33FF99, "#33FF99"));
         Add(new Color3(0x33FFCC, "#33FFCC"));
         // 0x33FFFF closes the block at place 35, its 36th entry.
         Add(new Color3(0x33FFFF, "#33FFFF"));

         // This is the red 0x66 block, with the same layout and 36 entries.
         Add(new Color3(0x660000, "#660000"));
         // The red 0x66 block began with the 76th Add call at 0x660000 just above, since 4 + 35 +
         // 36 calls come before it.
         Add(new Color3(0x660033, "#660033"));
         Add(new Color3(0x660066, "#660066"));
         Add(new Color3(0x660099, "#660099"));
         Add(new Color3(0x6600CC, "#6600CC"));
         Add(new Color3(0x6600FF, "#6600FF"));
         Add(new Color3(0x663300, "#663300"));
         Add(new Color3(0x663333, "#663333"));
         Add(new Color3(0x663366, "#663366"));
         Add(new Color3(0x663399, "#663399"));
         Add(new Color3(0x6633CC, "#6633CC"));
         Add(new Color3(0x6633FF, "#6633FF"));
         // 0x666600 starts green level 2 at place 12, and the repeated 0x666666 follows at place
         // 14.
         Add(new Color3(0x666600, "#666600"));
         Add(new Color3(0x666633, "#666633"));
         // The second Add of 0x666666 in this palette.
         Add(new Color3(0x666666, "#666666"));
         Add(new Color3(0x666699, "#666699"));
         Add(new Color3(0x6666CC, "#6666CC"));
         Add(new Color3(0x6666FF, "#6666FF"));
         Add(new Color3(0x669900, "#669900"));
         Add(new Color3(0x669933, "#669933"));
         Add(new Color3(0x669966, "#669966"));
         Add(new Color3(0x669999, "#669999"));
         Add(new Color3(0x6699CC, "#6699CC"));
         Add(new Color3(0x6699FF, "#6699FF"));
         Add(new Color3(0x66CC00, "#66CC00"));
         Add(new Color3(0x66CC33, "#66CC33"));
         Add(new Color3(0x66CC66, "#66CC66"));
         Add(new Color3(0x66CC99, "#66CC99"));
         Add(new Color3(0x66CCCC, "#66CCCC"));
         Add(new Color3(0x66CCFF, "#66CCFF"));
         Add(new Color3(0x66FF00, "#66FF00"));
         Add(new Color3(0x66FF33, "#66FF33"));
         Add(new Color3(0x66FF66, "#66FF66"));
         Add(new Color3(0x66FF99, "#66FF99"));
         Add(new Color3(0x66FFCC, "#66FFCC"));
         Add(new Color3(0x66FFFF, "#66FFFF"));

         // This is the red 0x99 block, with the same layout and 36 entries.
         Add(new Color3(0x990000, "#990000"));
         // The red 0x99 block began with the 112th Add call at 0x990000 just above. Red 0x99 is
         // level 3, or 153.
         Add(new Color3(0x990033, "#990033"));
         Add(new Color3(0x990066, "#990066"));
         Add(new Color3(0x990099, "#990099"));
         Add(new Color3(0x9900CC, "#9900CC"));
         Add(new Color3(0x9900FF, "#9900FF"));
         Add(new Color3(0x993300, "#993300"));
         Add(new Color3(0x993333, "#993333"));
         Add(new Color3(0x993366, "#993366"));
         Add(new Color3(0x993399, "#993399"));
         Add(new Color3(0x9933CC, "#9933CC"));
         Add(new Color3(0x9933FF, "#9933FF"));
         Add(new Color3(0x996600, "#996600"));
         Add(new Color3(0x996633, "#996633"));
         Add(new Color3(0x996666, "#996666"));
         Add(new Color3(0x996699, "#996699"));
         Add(new Color3(0x9966CC, "#9966CC"));
         Add(new Color3(0x9966FF, "#9966FF"));
         // 0x999900 begins green level 3 at place 18, and the repeated 0x999999 follows at place
         // 21.
         Add(new Color3(0x999900, "#999900"));
         Add(new Color3(0x999933, "#999933"));
         Add(new Color3(0x999966, "#999966"));
         // The second Add of 0x999999 in this palette.
         Add(new Color3(0x999999, "#999999"));
         Add(new Color3(0x9999CC, "#9999CC"));
         Add(new Color3(0x9999FF, "#9999FF"));
         Add(new Color3(0x99CC00, "#99CC00"));
         Add(new Color3(0x99CC33, "#99CC33"));
         Add(new Color3(0x99CC66, "#99CC66"));
         Add(new Color3(0x99CC99, "#99CC99"));
         Add(new Color3(0x99CCCC, "#99CCCC"));
         Add(new Color3(0x99CCFF, "#99CCFF"));
         Add(new Color3(0x99FF00, "#99FF00"));
         Add(new Color3(0x99FF33, "#99FF33"));
         Add(new Color3(0x99FF66, "#99FF66"));
         Add(new Color3(0x99FF99, "#99FF99"));
         Add(new Color3(0x99FFCC, "#99FFCC"));
         Add(new Color3(0x99FFFF, "#99FFFF"));

         // This is the red 0xCC block, with the same layout and 36 entries.
         Add(new Color3(0xCC0000, "#CC0000"));
         // The red 0xCC block began with the 148th Add call at 0xCC0000 just above.
         Add(new Color3(0xCC0033, "#CC0033"));
         Add(new Color3(0xCC0066, "#CC0066"));
         Add(new Color3(0xCC0099, "#CC0099"));
         Add(new Color3(0xCC00CC, "#CC00CC"));
         Add(new Color3(0xCC00FF, "#CC00FF"));
         Add(new Color3(0xCC3300, "#CC3300"));
         Add(new Color3(0xCC3333, "#CC3333"));
         Add(new Color3(0xCC3366, "#CC3366"));
         Add(new Color3(0xCC3399, "#CC3399"));
         Add(new Color3(0xCC33CC, "#CC33CC"));
         Add(new Color3(0xCC33FF, "#CC33FF"));
         Add(new Color3(0xCC6600, "#CC6600"));
         Add(new Color3(0xCC6633, "#CC6633"));
         Add(new Color3(0xCC6666, "#CC6666"));
         Add(new Color3(0xCC6699, "#CC6699"));
         Add(new Color3(0xCC66CC, "#CC66CC"));
         Add(new Color3(0xCC66FF, "#CC66FF"));
         Add(new Color3(0xCC9900, "#CC9900"));
         Add(new Color3(0xCC9933, "#CC9933"));
         Add(new Color3(0xCC9966, "#CC9966"));
         Add(new Color3(0xCC9999, "#CC9999"));
         Add(new Color3(0xCC99CC, "#CC99CC"));
         Add(new Color3(0xCC99FF, "#CC99FF"));
         // 0xCCCC00 starts green level 4 at place 24, and the repeated 0xCCCCCC is place 28.
         Add(new Color3(0xCCCC00, "#CCCC00"));
         Add(new Color3(0xCCCC33, "#CCCC33"));
         Add(new Color3(0xCCCC66, "#CCCC66"));
         Add(new Color3(0xCCCC99, "#CCCC99"));
         // The second Add of 0xCCCCCC in this palette.
         Add(new Color3(0xCCCCCC, "#CCCCCC"));
         Add(new Color3(0xCCCCFF, "#CCCCFF"));
         Add(new Color3(0xCCFF00, "#CCFF00"));
         Add(new Color3(0xCCFF33, "#CCFF33"));
         Add(new Color3(0xCCFF66, "#CCFF66"));
         Add(new Color3(0xCCFF99, "#CCFF99"));
         Add(new Color3(0xCCFFCC, "#CCFFCC"));
         Add(new Color3(0xCCFFFF, "#CCFFFF"));

         // This is the red 0xFF block. It ends at 0xFFFFCC, so 0xFFFFFF is not added. That makes
         // this block 35 entries and the whole constructor 4 + 35 + 36×4 + 35 = 218 Add calls.
         Add(new Color3(0xFF0000, "#FF0000"));
         // The red 0xFF block began with the 184th Add call at 0xFF0000 just above. Red is level
         // 5, or 255.
         Add(new Color3(0xFF0033, "#FF0033"));
         Add(new Color3(0xFF0066, "#FF0066"));
         Add(new Color3(0xFF0099, "#FF0099"));
         Add(new Color3(0xFF00CC, "#FF00CC"));
         Add(new Color3(0xFF00FF, "#FF00FF"));
         Add(new Color3(0xFF3300, "#FF3300"));
         Add(new Color3(0xFF3333, "#FF3333"));
         Add(new Color3(0xFF3366, "#FF3366"));
         Add(new Color3(0xFF3399, "#FF3399"));
         Add(new Color3(0xFF33CC, "#FF33CC"));
         Add(new Color3(0xFF33FF, "#FF33FF"));
         Add(new Color3(0xFF6600, "#FF6600"));
         Add(new Color3(0xFF6633, "#FF6633"));
         Add(new Color3(0xFF6666, "#FF6666"));
         Add(new Color3(0xFF6699, "#FF6699"));
         Add(new Color3(0xFF66CC, "#FF66CC"));
         Add(new Color3(0xFF66FF, "#FF66FF"));
         Add(new Color3(0xFF9900, "#FF9900"));
         Add(new Color3(0xFF9933, "#FF9933"));
         Add(new Color3(0xFF9966, "#FF9966"));
         Add(new Color3(0xFF9999, "#FF9999"));
         Add(new Color3(0xFF99CC, "#FF99CC"));
         Add(new Color3(0xFF99FF, "#FF99FF"));
         // The green 0xCC row of this block is still a full six entries, places 24 to 29.
         Add(new Color3(0xFFCC00, "#FFCC00"));
         Add(new Color3(0xFFCC33, "#FFCC33"));
         Add(new Color3(0xFFCC66, "#FFCC66"));
         Add(new Color3(0xFFCC99, "#FFCC99"));
         Add(new Color3(0xFFCCCC, "#FFCCCC"));
         Add(new Color3(0xFFCCFF, "#FFCCFF"));
         // The final row, green level 5, holds blue levels 0 to 4 only, so its five entries are
         // places 30 to 34.
         Add(new Color3(0xFFFF00, "#FFFF00"));
         Add(new Color3(0xFFFF33, "#FFFF33"));
         Add(new Color3(0xFFFF66, "#FFFF66"));
         Add(new Color3(0xFFFF99, "#FFFF99"));
         // 0xFFFFCC is the 218th and last Add call, at place 5 × 6 + 4 = 34.
         Add(new Color3(0xFFFFCC, "#FFFFCC"));
      }
   }
}
