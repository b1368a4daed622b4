/*
 * Picks the icon for a predefined view projection when WPF binds a CcPredefinedProjection value to
 * an image, by looking up a fixed key in the application's resource dictionary. For the seven main
 * projections the key also depends on ProjectSettings.Instance.IsInvertedZAxis, so the same
 * projection can give two different icons over time. The object found under the key is returned as
 * stored, with no cast to ImageSource. Only Convert does any work, and the converter holds no
 * state of its own.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Settings;
using System.Windows.Media;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// One-way converter; ConvertBack always throws.
    /// </summary>
    [ValueConversion(typeof(CcPredefinedProjection), typeof(System.Windows.Media.ImageSource))]
    public sealed class PredefinedProjectionToImageConverter : IValueConverter
    {
        /// <summary>
        /// Uses only value; targetType, parameter and culture are ignored. Every lookup goes
        /// through Application.Current, so the method needs a running WPF Application.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            CcPredefinedProjection projection;
            // A direct cast, so a value that is not a CcPredefinedProjection throws instead of
            // falling to the default case.
            projection = (CcPredefinedProjection)value;

            // Every case returns at once, so no branch falls through to another.
            switch (projection)
            {
                // For example, DimSW gives __Projection_1DrawingImage when IsInvertedZAxis is
                // false and __Projection_1_InversedDrawingImage when it is true; the numbers 1 to
                // 7 follow the case order DimSW, IsoSW, Top, Bottom, Left, Right, Front.
                case CcPredefinedProjection.DimSW:
                    // Each of the seven main projections has a second icon drawn for an inverted Z
                    // axis; the setting is read on every call, so a binding only picks up a change
                    // when it is evaluated again.
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        // A key missing from the dictionary yields null here, so the image goes
                        // blank rather than the call failing.
                        return Application.Current.Resources["__Projection_1DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_1_InversedDrawingImage"];
                    }
                // IsoSW uses number 2 in both of its keys.
                case CcPredefinedProjection.IsoSW:
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        return Application.Current.Resources["__Projection_2DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_2_InversedDrawingImage"];
                    }
                case CcPredefinedProjection.Top:
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        return Application.Current.Resources["__Projection_3DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_3_InversedDrawingImage"];
                    }
                // Bottom uses number 4; adding or reordering projections means keeping these
                // numbers in step with the resource keys.
                case CcPredefinedProjection.Bottom:
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        return Application.Current.Resources["__Projection_4DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_4_InversedDrawingImage"];
                    }
                case CcPredefinedProjection.Left:
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        return Application.Current.Resources["__Projection_5DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_5_InversedDrawingImage"];
                    }
                case CcPredefinedProjection.Right:
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        return Application.Current.Resources["__Projection_6DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_6_InversedDrawingImage"];
                    }
                // Front is the last projection with an inverted variant; any projection added with
                // two icons needs the same if/else shape.
                case CcPredefinedProjection.Front:
                    if (!(ProjectSettings.Instance.IsInvertedZAxis))
                    {
                        return Application.Current.Resources["__Projection_7DrawingImage"];
                    }
                    else
                    {
                        return Application.Current.Resources["__Projection_7_InversedDrawingImage"];
                    }
                // The corner and under views use one icon each, whatever the Z axis setting.
                case CcPredefinedProjection.DimNE:
                    // DimNE maps to the resource named with NW.
                    return Application.Current.Resources["ProjectionDimNWIcon"];
                // From here on the setting is not read, so toggling the Z axis leaves these icons
                // unchanged.
                case CcPredefinedProjection.DimSE:
                    return Application.Current.Resources["ProjectionDimSEIcon"];
                case CcPredefinedProjection.DimUnderneathNE:
                    return Application.Current.Resources["ProjectionDimUnderNEIcon"];
                case CcPredefinedProjection.DimUnderneathNW:
                    return Application.Current.Resources["ProjectionDimUnderNWIcon"];
                case CcPredefinedProjection.DimUnderneathSE:
                    return Application.Current.Resources["ProjectionDimUnderSEIcon"];
                case CcPredefinedProjection.DimUnderneathSW:
                    return Application.Current.Resources["ProjectionDimUnderSWIcon"];
                // Keys for these cases follow the pattern Projection, then Dim or Iso, then the
                // direction, then Icon, with Underneath shortened to Under.
                case CcPredefinedProjection.IsoNE:
                    return Application.Current.Resources["ProjectionIsoNEIcon"];
                case CcPredefinedProjection.IsoNW:
                    return Application.Current.Resources["ProjectionIsoNWIcon"];
                case CcPredefinedProjection.IsoSE:
                    return Application.Current.Resources["ProjectionIsoSEIcon"];
                case CcPredefinedProjection.IsoUnderneathNE:
                    return Application.Current.Resources["ProjectionIsoUnderNEIcon"];
                case CcPredefinedProjection.IsoUnderneathNW:
                    return Application.Current.Resources["ProjectionIsoUnderNWIcon"];
                case CcPredefinedProjection.IsoUnderneathSE:
                    return Application.Current.Resources["ProjectionIsoUnderSEIcon"];
                case CcPredefinedProjection.IsoUnderneathSW:
                    return Application.Current.Resources["ProjectionIsoUnderSWIcon"];
                // An unlisted projection gives null, which shows no image.
                default:
                    // Reached by any enum value without a case above; null here is not treated as
                    // an error.
                    return null;
            }
        }

        /// <summary>
        /// Throws NotImplementedException, while the display-style converter throws
        /// NotSupportedException; a binding that writes back into its source fails either way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
