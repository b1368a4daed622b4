/*
 * Wraps a LiveCharts series so a legend can bind to its title, its color and whether it is shown.
 * The visibility flag reads and writes the Visibility of the chart element itself and raises a
 * change notification when it flips.
 */
using System.Windows;
using System.Windows.Media;
using LiveCharts.Definitions.Series;
using LiveCharts.Wpf;

namespace SystemIdentifier.FE.ControlHelpers
{
    public class CustomSeriesViewModel : PropertyChangeBase
    {
        public string Title => SeriesViewModel.Title;
        /// <summary>
        /// The legend color comes from the series Stroke, because PlotModel draws its lines with a
        /// transparent Fill.
        /// </summary>
        public Brush Fill => SeriesViewModel.Stroke;
        public SeriesViewModel SeriesViewModel { get; }
        public ISeriesView View { get; }

        public bool IsVisible
        {
            // The cast assumes the view is a UIElement. Hidden and Collapsed both count as not
            // visible.
            get => ((UIElement)View).Visibility == Visibility.Visible;
            set
            {
                // Setting the current value again exits early, so no redundant PropertyChanged is
                // raised.
                if (IsVisible == value)
                    return;

                ((UIElement)View).Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public CustomSeriesViewModel(SeriesViewModel svm, ISeriesView view)
        {
            SeriesViewModel = svm;
            View = view;
        }
    }
}
