using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Swordfish.WPF.Charts
{
	/// <summary>
	/// Copies a chart (or any element) as a picture to the clipboard or into a bitmap.
	/// </summary>
	public static class ChartUtilities
	{
		[DllImport("user32.dll", EntryPoint = "CloseClipboard")]
		private static extern bool closeClipboard();

		/// <summary>
		/// Releases the clipboard in case a previous copy left it open.
		/// </summary>
		public static void CloseClipboard()
		{
			closeClipboard();
		}

		public static void CopyChartToClipboard(FrameworkElement plotToCopy, XYLineChart chart, double width, double height)
		{
			chart.RedrawPlotLines();
			Clipboard.SetImage(render(plotToCopy, width, height));
		}

		public static System.Drawing.Bitmap CopyFrameworkElementToBitmap(FrameworkElement element, double width, double height)
		{
			BitmapSource source = render(element, width, height);
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(source));
			var stream = new MemoryStream();
			encoder.Save(stream);
			stream.Position = 0;
			return new System.Drawing.Bitmap(stream);
		}

		private static BitmapSource render(FrameworkElement element, double width, double height)
		{
			if (width <= 0) width = element.ActualWidth;
			if (height <= 0) height = element.ActualHeight;
			int pixelWidth = Math.Max(1, (int)Math.Ceiling(width));
			int pixelHeight = Math.Max(1, (int)Math.Ceiling(height));

			// The element is drawn as a brush stretched over the requested size, so the picture can
			// differ in size from the element on screen.
			var visual = new DrawingVisual();
			using (DrawingContext dc = visual.RenderOpen())
			{
				dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, pixelWidth, pixelHeight));
				dc.DrawRectangle(new VisualBrush(element) { Stretch = Stretch.Fill }, null, new Rect(0, 0, pixelWidth, pixelHeight));
			}
			var bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(visual);
			return bitmap;
		}
	}
}
