using System.Collections.Generic;
using System.Windows.Media;
using OpenTK.Graphics;
using AtenaStudio.Preprocessor.UColor;

namespace AtenaStudio.Preprocessor.ColorSystem {
    /// <summary>
    /// The class implements the custom and palette color lists.
    /// It ensures the resources are created once for a custom color
    /// </summary>
    public static class ColorTable {

        /// <summary>
        /// Gets the name of the current palette
        /// </summary>
        public static string PaletteName { get; private set; }

        /// <summary>
        /// Checks if the table is empty
        /// </summary>
        public static bool IsEmpty {
            get {
                // C3 and C4 are always filled and cleared together with the same keys, so checking
                // both is only a safeguard for external edits of these public fields.
                return C3.Count == 0 && C4.Count == 0;
            }
        }

        /// <summary>
        /// Count of the custom colors
        /// </summary>
        public static int CustomColorsCount {
            get {
                // The counter starts at CustomMin and is bumped on each add, so for example three
                // adds from CustomMin give a count of 3.
                return CustomNextIndex - ColorIndex.CustomMin;
            }
        }

        /// <summary>
        /// Count of a color palette colors
        /// </summary>
        public static int PaletteColorsCount {
            get {
                // This is zero after ClearPalette or ClearAll, because the counter is reset to
                // PaletteMin.
                return PaletteNextIndex - ColorIndex.PaletteMin;
            }
        }

        /// <summary>
        /// Number of custom colors + 1
        /// </summary>
        static int CustomNextIndex { get; set; } = ColorIndex.CustomMin;

        /// <summary>
        /// Number of palette colors + 1
        /// </summary>
        static int PaletteNextIndex { get; set; } = ColorIndex.PaletteMin;

        /// <summary>
        /// The last created palette
        /// </summary>
        public static ColorPalette Palette { get; private set; } = ColorPalette.None;

        /// <summary>
        /// Adds a new custom color
        /// </summary>
        /// <param name="color">A color</param>
        public static void AddCustomColor( System.Windows.Media.Color color ) {
            // The WPF colour is wrapped without a name, so custom colours carry a null name.
            AddCustomColor( new Color3( color, null ) );
        }

        /// <summary>
        /// Adds a new custom color
        /// </summary>
        /// <param name="color">A color</param>
        public static void AddCustomColor( Color3 color ) {
            // The same index is used in both dictionaries, and the counter is incremented only on
            // the second add so both entries share it. Adding the same colour twice creates two
            // entries.
            C3.Add( CustomNextIndex, color );
            C4.Add( CustomNextIndex++, color.Color4 );
        }

        /// <summary>
        /// Prepares a color palette
        /// </summary>
        public static void LoadPalette( ColorPalette palette ) {
            // Clear the previous palette
            ClearPalette( );
            // Palette records the requested value even when no colour set matches it (the default
            // branch). PaletteName then stays null because ClearPalette has just reset it.
            Palette = palette;

            ColorPaletteBase pal = null;
            switch( palette ) {
                case ColorPalette.AS2700:
                    pal = new ColorPaletteAS2700( );
                    break;
                case ColorPalette.BS381:
                    pal = new ColorPaletteBS381( );
                    break;
                case ColorPalette.BS4800:
                    pal = new ColorPaletteBS4800( );
                    break;
                case ColorPalette.CrayolaExt:
                    pal = new ColorPaletteCrayolaSpec( );
                    break;
                case ColorPalette.CrayolaSpec:
                    pal = new ColorPaletteCrayolaStd( );
                    break;
                case ColorPalette.NBS:
                    pal = new ColorPaletteNBS( );
                    break;
                case ColorPalette.RAL:
                    pal = new ColorPaletteRAL( );
                    break;
                case ColorPalette.Web:
                    pal = new ColorPaletteWeb( );
                    break;
                case ColorPalette.X11:
                    pal = new ColorPaletteX11( );
                    break;
                case ColorPalette.X11_1:
                    pal = new ColorPaletteX11_1( );
                    break;
                case ColorPalette.X11_2:
                    pal = new ColorPaletteX11_2( );
                    break;
                case ColorPalette.X11_3:
                    pal = new ColorPaletteX11_3( );
                    break;
                default:
                    break;
            }
            if( pal != null ) {
                PaletteName = pal.Name;
                foreach( var color in pal ) {
                    // Palette colours are numbered consecutively from PaletteMin in enumeration
                    // order. Custom colours live in a separate index range and are untouched here.
                    C3.Add( PaletteNextIndex, color );
                    C4.Add( PaletteNextIndex++, color.Color4 );
                }
            }
        }

        /// <summary>
        /// Clears the table
        /// </summary>
        public static void ClearAll( ) {
            // Unlike ClearPalette, this also drops custom colours and restarts both counters, so
            // later indices are reused from the minimums.
            C3.Clear( );
            C4.Clear( );
            CustomNextIndex = ColorIndex.CustomMin;
            PaletteNextIndex = ColorIndex.PaletteMin;
            Palette = ColorPalette.None;
            PaletteName = null;
        }

        /// <summary>
        /// Clears a palette colors
        /// </summary>
        public static void ClearPalette( ) {
            // Returns early so Palette and PaletteName are left as they are when no palette
            // colours are loaded.
            if( PaletteColorsCount == 0 ) {
                return;
            }
            // Only the palette index range is removed, so custom colours survive a palette change.
            for( int i = ColorIndex.PaletteMin; i < PaletteNextIndex; i++ ) {
                C3.Remove( i );
                C4.Remove( i );
            }
            PaletteNextIndex = ColorIndex.PaletteMin;
            Palette = ColorPalette.None;
            PaletteName = null;
        }

        /// <summary>
        /// A collection of Color3 values
        /// </summary>
        public static SortedDictionary<int, Color3> C3 = new SortedDictionary<int, Color3>( );
        /// <summary>
        /// A collection of Color4 values
        /// </summary>
        public static SortedDictionary<int, Color4> C4 = new SortedDictionary<int, Color4>( );
    }
}
