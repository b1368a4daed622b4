/*
 * Applies an optional dialog width and height to a WPF window. Each dimension with a value is
 * fixed. Each dimension without one is left to SizeToContent, so the four combinations map onto
 * the four SizeToContent modes.
 */
using AtenaStudio.Preprocessor.Interfaces;
using System.Windows;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IHasDialogSizeExtensions
	{
		public static void SetSizeToDialog(this IHasDialogSize size, Window window)
		{
			// Auto: Width, Height
			if (!size.DialogWidth.HasValue &&
				!size.DialogHeight.HasValue)
			{
				window.SizeToContent = SizeToContent.WidthAndHeight;
			}
			// Fixed: Width, Height (auto)
			else if (size.DialogWidth.HasValue &&
				!size.DialogHeight.HasValue)
			{
				window.SizeToContent = SizeToContent.Height;
				window.Width = size.DialogWidth.Value;
			}
			// Fixed: Height, Width(auto)
			else if (!size.DialogWidth.HasValue &&
				size.DialogHeight.HasValue)
			{
				window.SizeToContent = SizeToContent.Width;
				window.Height = size.DialogHeight.Value;
			}
			// Fixed: Width, Height
			else
			{
				// With both values present, content sizing is switched off entirely and both
				// explicit sizes are applied.
				window.SizeToContent = SizeToContent.Manual;
				window.Height = size.DialogHeight.Value;
				window.Width = size.DialogWidth.Value;
			}
		}
	}
}
