/*
 * Converts colours between OpenTK Color4, System.Drawing and WPF media colours, picks the nearest
 * stock gray, and hands out random default colours. GetDefaultColor keeps its recent picks in a
 * queue that the caller owns, so the same queue must be passed on each call to avoid repeats.
 */
using AtenaStudio.Graphics.ColorScale;
using OpenTK.Graphics;
using System.Collections.Generic;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static class ColorsHelper
  {
    #region Public Methods
    public static System.Drawing.Color DrawingColorFromColor4(Color4 color)
    {
      return (System.Drawing.Color)color;
    }
    public static System.Drawing.Color DrawingColorFromMediaColor(Color color)
    {
      return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
    public static Color MediaColorFromDrawingColor(System.Drawing.Color color)
    {
      return Color.FromArgb(color.A, color.R, color.G, color.B);
    }
    public static Color MediaColorFromColor4(this Color4 color)
    {
      // Channels are expected in 0..1, and the byte cast truncates, so 0.5 gives 127 rather than
      // 128.
      byte a = (byte)(color.A * 255);
      byte r = (byte)(color.R * 255);
      byte g = (byte)(color.G * 255);
      byte b = (byte)(color.B * 255);

      return Color.FromArgb(a, r, g, b);
    }
    public static Color4 Color4FromDrawingColor(System.Drawing.Color color)
    {
      // Byte channels select Color4's byte constructor, which scales each channel into 0..1.
      return new Color4(color.R, color.G, color.B, color.A);
    }
    public static Color4 Color4FromMediaColor(this Color color)
    {
      return new Color4(color.R, color.G, color.B, color.A);
    }
    public static Color4 ClosestGrayColor4(byte grayValue)
    {
      List<Color4> colors = new List<Color4>()
      {
        Color4.DimGray,
        Color4.Gray,
        Color4.DarkGray,
        Color4.Silver,
        Color4.LightGray,
        Color4.Gainsboro,
        Color4.WhiteSmoke
      };

      double normValue = grayValue / (double)byte.MaxValue; // Normalization to [0, 1]

      double minDist = double.MaxValue;
      Color4 closestColor = Color4.White;

      foreach (Color4 color in colors)
      {
        // Only R is compared because every candidate is a pure gray. For example, grayValue 128
        // gives 0.502, which matches Gray, and 0 gives DimGray because no darker candidate exists.
        double dist = System.Math.Abs(normValue - color.R);

        if (dist < minDist)
        {
          minDist = dist;
          closestColor = color;
        }
      }
      return closestColor;
    }

    /// <summary>
    /// Gets the next default colour.
    /// </summary>
    public static Color GetDefaultColor(ref Queue<Color> queue)
    {
      Color color;
      System.Random random = new System.Random();
      do
      {
        // Draws indices 0 to 19, so StandardColors needs at least 20 entries; White, Red and
        // queued colours are drawn again.
        int index = random.Next(0, 20);
        color = ColorScale.StandardColors[index].Color.Value;
      } while ((color == Colors.White) || (color == Colors.Red) || queue.Contains(color));

      // Drops the oldest pick once 15 are held, which makes that colour selectable again.
      if (queue.Count >= MaxQueueSize)
      {
        queue.Dequeue();
      }

      queue.Enqueue(color);
      return color;
    }
    #endregion

    private const int MaxQueueSize = 15;
  }
}
