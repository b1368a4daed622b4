/*
 * The view model for a LiveCharts line plot: its series, and one X and one Y axis. InitPlot must
 * run first. It chooses a sign factor for each axis, builds axes and a point mapper that plot
 * negative-only data as positive, and adds the first series. AddSeries, UpdateLastSeries and
 * InsertMeasuredXySeries then add to that collection. A shared color index advances as each series
 * is made, which gives each new series the next palette color. Axis labels and point labels
 * multiply by the same factors, so users still see the data's own signs.
 */
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SystemIdentifier.FE.ViewModels
{
    public class PlotModel : ControlHelpers.PropertyChangeBase
    {
        private SeriesCollection series;
        public SeriesCollection Series { get => series; private set { series = value; OnPropertyChanged("Series"); } }
        /// <summary>
        /// Each axis collection always holds exactly one Axis. The update methods replace index 0
        /// rather than editing it.
        /// </summary>
        private AxesCollection xAxis = DefaultAxis();
        public AxesCollection XAxis { get => xAxis; private set { xAxis = value; OnPropertyChanged("XAxis"); } }
        private AxesCollection yAxis = DefaultAxis();
        public AxesCollection YAxis { get => yAxis; private set { yAxis = value; OnPropertyChanged("YAxis"); } }

        /// <summary>
        /// This is the next palette slot. GenerateSeries post-increments it, and UpdateLastSeries
        /// steps it back one.
        /// </summary>
        private volatile int colorIdx = 0;

        /// <summary>
        /// These factors are -1 when InitPlot found a data set with no positive values, otherwise
        /// 1. Points are mapped with them and labels multiply by them again, so the original sign
        /// is restored for display.
        /// </summary>
        private int xFactor;
        private int yFactor;
        /// <summary>
        /// The closure reads the fields when it runs, so it always uses the current factors.
        /// </summary>
        private Func<ChartPoint, string> PointLabel;

        private static AxesCollection DefaultAxis()
        {
            return new AxesCollection { GenerateAxis() };
        }

        /// <summary>
        /// FindResource throws if no "axis" resource can be found. A NaN max leaves the axis to
        /// auto-scale. The formatter multiplies by the factor, so with factor -1 a plotted 5 is
        /// labelled -5.
        /// </summary>
        private static Axis GenerateAxis(string title = null, double max = Double.NaN, int factor = 1)
        {
            return new Axis
            {
                Style = Application.Current.FindResource("axis") as Style,
                MinValue = 0,
                MaxValue = max,
                Title = title,
                LabelFormatter = value => (factor * value).ToString("G3")
            };
        }

        public void UpdateAxisX(string title, double max)
        {
            // The newlines around the title add vertical padding around the axis caption.
            XAxis[0] = GenerateAxis($"\n{title}\n", max, xFactor);
        }

        public void GenerateVerticalSections(double width, IEnumerable<double> values)
        {
            // GenerateAxis gets the default factor of 1 here. The current label formatter is
            // copied back afterwards, so sign-restoring labels survive the rebuild.
            var ax = GenerateAxis(XAxis[0].Title, XAxis[0].MaxValue);
            // Values are multiplied by xFactor to land in the same mapped coordinates as the
            // points. The Select is lazy and is consumed by AddRange.
            var axisSections = values.Select(v => new AxisSection
            {
                Value = v * xFactor,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection() { 3, 4 },
                SectionWidth = width,
                Stroke = Brushes.DarkSalmon,
                Fill = Brushes.Transparent
            });
            ax.LabelFormatter = XAxis[0].LabelFormatter;
            ax.Sections.AddRange(axisSections);
            XAxis[0] = ax;
        }

        private void UpdateAxisY(string title, double max)
        {
            YAxis[0] = GenerateAxis(title, max, yFactor);
        }

        public void InitPlot(IEnumerable<double> xs, IEnumerable<double> ys,
            string xTitle, string yTitle, int startIdx = 0, string sTitle = "Initial")
        {
            // A sequence whose values are all zero, negative or NaN gives -1, and so does an empty
            // one. For example, [-1, -4, NaN] gives -1, and [-1, 2] gives 1.
            int Factor(IEnumerable<double> list)
            {
                return list.All(v => v <= 0 || double.IsNaN(v))
                    ? -1
                    : 1;
            }
            // For xs = [-1, -4] with factor -1, Max gives -1 → 1 and the non-NaN Min gives -4 → 4,
            // so the axis max is 4. An empty list makes Max throw.
            double max(IEnumerable<double> list, int factor) =>
                Math.Max(list.Max() * factor, list.Where(x => !Double.IsNaN(x)).Min() * factor);
            xFactor = Factor(xs);
            yFactor = Factor(ys);
            UpdateAxisX(xTitle, max(xs, xFactor));
            UpdateAxisY(yTitle, max(ys, yFactor));
            // PointLabel must be set before AddSeries, because GenerateSeries copies it into each
            // series.
            PointLabel = (ChartPoint point) => $"[{xFactor * point.X}; {yFactor * point.Y}]";
            // The mapper flips signs, so a negative-only data set is plotted in positive space.
            Series = new SeriesCollection(Mappers.Xy<ObservablePoint>()
                .X(p => xFactor * p.X)
                .Y(p => yFactor * p.Y));
            // startIdx lets the caller choose which palette color the first series gets.
            colorIdx = startIdx;
            AddSeries(xs, ys, sTitle);
        }

        private LineSeries GenerateSeries(IEnumerable<double> xs, IEnumerable<double> ys, string title)
        {
            // Zip stops at the shorter sequence, so extra x or y values are dropped without error.
            var lineValues = xs.Zip(ys, (x, y) => new ObservablePoint(x, y));
            return new LineSeries
            {
                Values = new ChartValues<ObservablePoint>(lineValues),
                Fill = Brushes.Transparent,
                PointGeometrySize = 5,
                Stroke = new SolidColorBrush(ControlHelpers.ChartColors.ColorCollection[colorIdx++ % ControlHelpers.ChartColors.ColorCollection.Count]),
                StrokeThickness = 2,
                Title = title,
                LineSmoothness = 0,
                LabelPoint = PointLabel
            };
        }

        public void UpdateLastSeries(IEnumerable<double> xs, IEnumerable<double> ys, string title)
        {
            // The decrement cancels the increment from the previous GenerateSeries call. The
            // replacement series then takes the color of the series it replaces.
            colorIdx--; //To use the same last color
            Series[Series.Count - 1] = GenerateSeries(xs, ys, title);
        }

        public void AddSeries(IEnumerable<double> xs, IEnumerable<double> ys, string title)
        {
            Series.Add(GenerateSeries(xs, ys, title));
        }

        public void Reset()
        {
            // The new collection is made without the sign-flipping mapper, so InitPlot is what
            // installs it again.
            Series = new SeriesCollection();
        }

        public void InsertMeasuredXySeries(IEnumerable<Tuple<double, double>> measLd)
        {
            var lineSeries = new LineSeries
            {
                Values = new ChartValues<ObservablePoint>(measLd.Select(xy => new ObservablePoint(xy.Item1, xy.Item2))),
                Fill = Brushes.Transparent,
                PointGeometry = null,
                Stroke = Brushes.DarkBlue,
                StrokeThickness = 3,
                Title = "Measured",
                LineSmoothness = 0, //0: straight lines, 1: really smooth lines
                LabelPoint = PointLabel
            };
            // Insertion at index 0 keeps the measured line out of the last slot that
            // UpdateLastSeries replaces. It uses a fixed brush and does not advance colorIdx.
            Series.Insert(0, lineSeries);
        }
    }

}
