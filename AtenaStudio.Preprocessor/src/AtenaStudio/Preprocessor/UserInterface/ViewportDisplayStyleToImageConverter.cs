/*
 * Returns the icon for a viewport display style when WPF binds a ViewportDisplayStyle value to an
 * image, by mapping each of eight styles to a fixed key in the application's resource dictionary.
 * Nothing else is consulted, so one style always gives the same key, and the resource is returned
 * as stored.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// The attribute only records the source and target types for tools; WPF does not check the
    /// returned object against it.
    /// </summary>
    [ValueConversion(typeof(ViewportDisplayStyle), typeof(ImageSource))]
    public sealed class ViewportDisplayStyleToImageConverter : IValueConverter
    {

        /// <summary>
        /// Only value is used; the other parameters are ignored, and Application.Current must exist
        /// for the lookups.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ViewportDisplayStyle viewportDisplayStyle;
            // A direct cast, so a null or foreign value throws.
            viewportDisplayStyle = (ViewportDisplayStyle)value;

            switch (viewportDisplayStyle)
            {
                case ViewportDisplayStyle.Wireframe:
                    return Application.Current.Resources["__wireframeDrawingImage"];
                case ViewportDisplayStyle.HiddenLines:
                    // The keys must match the resource dictionary exactly, including their
                    // spelling; a key that is not found gives null and no icon.
                    return Application.Current.Resources["__hiden_linesDrawingImage"];
                case ViewportDisplayStyle.Solid:
                    return Application.Current.Resources["__solidDrawingImage"];
                case ViewportDisplayStyle.OutlinedSolid:
                    return Application.Current.Resources["__outlined_solidDrawingImage"];
                case ViewportDisplayStyle.Transparent:
                    return Application.Current.Resources["__transparentDrawingImage"];
                case ViewportDisplayStyle.OutlinedTransparent:
                    return Application.Current.Resources["__outlined_transparentDrawingImage"];
                case ViewportDisplayStyle.SurfaceMesh:
                    return Application.Current.Resources["__surface_meshDrawingImage"];
                // For example, WireframeSurfaceMesh gives __wireframe_surface_meshDrawingImage, a
                // key separate from both the Wireframe and the SurfaceMesh keys.
                case ViewportDisplayStyle.WireframeSurfaceMesh:
                    return Application.Current.Resources["__wireframe_surface_meshDrawingImage"];
                // Any other style gives null, which shows no image.
                default:
                    // A style added to the enum without a case here shows no icon, and nothing
                    // reports it.
                    return null;
            }
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // One-way only; converting back always throws.
            throw new NotSupportedException();
        }

    }
}
