/*
 * A fixed palette of WPF colors for chart series. PlotModel.GenerateSeries walks it with a running
 * index taken modulo the list's Count, so series get colors in list order and the order starts
 * over once the list runs out. Because it is a shared static list, changing the order or length
 * changes which color every plot's nth series gets.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace SystemIdentifier.FE.ControlHelpers
{
    class ChartColors
    {
        /// <summary>
        /// The index is taken modulo Count, so an empty list would make the modulo throw. Insertion
        /// order decides the colors: index 0 is the first series drawn after InitPlot resets the
        /// index to 0.
        /// </summary>
        public static List<Color> ColorCollection = new List<Color>()
        {
            Colors.Red, Colors.Green, Colors.Blue, Colors.Orange, Colors.Purple, Colors.Cyan,
            Colors.Magenta, Colors.Lime, Colors.Brown, Colors.Navy, Colors.Salmon, Colors.DarkCyan,
            Colors.Orchid, Colors.Maroon, Colors.MediumAquamarine, Colors.MediumBlue, Colors.MediumOrchid,
            Colors.MediumSeaGreen, Colors.SpringGreen, Colors.SteelBlue, Colors.Tan, Colors.Violet, Colors.Tomato,
            Colors.SkyBlue, Colors.Sienna, Colors.RoyalBlue, Colors.SaddleBrown, Colors.SeaGreen, Colors.RosyBrown,
            Colors.DarkOrchid, Colors.DarkOliveGreen, Colors.OrangeRed, Colors.MediumTurquoise, Colors.Crimson,
            Colors.CornflowerBlue, Colors.Coral, Colors.Chocolate, Colors.CadetBlue, Colors.Chartreuse, Colors.DarkSlateBlue,
            Colors.HotPink, Colors.Indigo, Colors.LightCoral, Colors.LawnGreen, Colors.DarkViolet, Colors.OliveDrab,
            Colors.DeepPink, Colors.DodgerBlue, Colors.Firebrick, Colors.ForestGreen, Colors.Fuchsia, Colors.MidnightBlue,
            Colors.MediumSlateBlue, Colors.PaleVioletRed, Colors.Peru, Colors.DarkKhaki, Colors.BlueViolet,
            Colors.BurlyWood, Colors.GreenYellow, Colors.DeepSkyBlue, Colors.Goldenrod, Colors.SlateBlue, Colors.SandyBrown,
            Colors.YellowGreen, Colors.LightSkyBlue, Colors.LightSeaGreen, Colors.IndianRed, Colors.LightSteelBlue,
            Colors.Pink, Colors.Teal, Colors.Plum, Colors.Gold, Colors.MediumVioletRed, Colors.Turquoise, Colors.Olive, Colors.DarkSalmon,
            Colors.DarkRed, Colors.DarkGreen, Colors.DarkGoldenrod, Colors.DarkBlue, Colors.DarkOrange, Colors.MediumPurple,
            Colors.DarkTurquoise, Colors.LimeGreen
        };
    }
}
