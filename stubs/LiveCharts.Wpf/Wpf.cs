// Stand-in for LiveCharts.Wpf 0.9: CartesianChart drawing line series, axes with sections, a legend.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf.Charts.Base
{
    /// <summary>
    /// Redraws the whole WPF cartesian chart whenever Series, AxisX, AxisY or LegendLocation is
    /// set, one of those collections changes, an axis limit or title changes, or the canvas
    /// resizes. Points go through the series collection's mapper or are read as ObservablePoint.
    /// Each range comes from the first axis's limits or else from the finite data. Only end labels,
    /// titles, x-axis sections, one polyline per visible LineSeries and legend entries are drawn.
    /// </summary>
    public abstract class Chart : UserControl
    {
        /// <summary>Default series colours.</summary>
        public static List<Color> Colors { get; set; } = new List<Color>();
    }
}

namespace LiveCharts.Wpf
{
    public class AxisSection : FrameworkElement
    {
        public double Value { get; set; }
        public double SectionWidth { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public DoubleCollection StrokeDashArray { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
    }

    public class Axis : FrameworkElement
    {
        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((Axis)d).Owner?.Redraw();

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, Changed));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, Changed));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(Axis), new PropertyMetadata(null, Changed));

        public double MinValue { get => (double)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public double MaxValue { get => (double)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Func<double, string> LabelFormatter { get; set; }
        public List<AxisSection> Sections { get; } = new List<AxisSection>();
        internal CartesianChart Owner { get; set; }
        internal string Label(double v) => LabelFormatter != null ? LabelFormatter(v) : v.ToString("G3", CultureInfo.CurrentCulture);
    }

    /// <summary>What a legend shows of a series.</summary>
    public class SeriesViewModel
    {
        public string Title { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
        public double StrokeThickness { get; set; }
        public Geometry PointGeometry { get; set; }
    }

    public class LineSeries : FrameworkElement, ISeriesView
    {
        public string Title { get; set; }
        public IChartValues Values { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
        public double StrokeThickness { get; set; } = 2;
        public double PointGeometrySize { get; set; } = 8;
        public Geometry PointGeometry { get; set; } = Geometry.Parse("M 0,0 A 1,1 0 1 1 0,0.001 Z");
        public double LineSmoothness { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
    }

    public class CartesianChart : Charts.Base.Chart
    {
        private readonly Canvas canvas = new Canvas { ClipToBounds = true };
        private readonly StackPanel legend = new StackPanel { Margin = new Thickness(6) };
        private readonly DockPanel root = new DockPanel();

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart), new PropertyMetadata(null, Attach));
        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(nameof(AxisX), typeof(AxesCollection), typeof(CartesianChart), new PropertyMetadata(null, Attach));
        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(nameof(AxisY), typeof(AxesCollection), typeof(CartesianChart), new PropertyMetadata(null, Attach));
        public static readonly DependencyProperty LegendLocationProperty = DependencyProperty.Register(nameof(LegendLocation), typeof(LegendLocation), typeof(CartesianChart), new PropertyMetadata(LegendLocation.None, Attach));

        public SeriesCollection Series { get => (SeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
        public AxesCollection AxisX { get => (AxesCollection)GetValue(AxisXProperty); set => SetValue(AxisXProperty, value); }
        public AxesCollection AxisY { get => (AxesCollection)GetValue(AxisYProperty); set => SetValue(AxisYProperty, value); }
        public LegendLocation LegendLocation { get => (LegendLocation)GetValue(LegendLocationProperty); set => SetValue(LegendLocationProperty, value); }

        public CartesianChart()
        {
            SetCurrentValue(AxisXProperty, new AxesCollection());
            SetCurrentValue(AxisYProperty, new AxesCollection());
            // The legend is docked right for every LegendLocation except None, unlike LiveCharts,
            // which places it at the top, bottom, left or right as set.
            DockPanel.SetDock(legend, Dock.Right);
            root.Children.Add(legend);
            root.Children.Add(canvas);
            Content = root;
            canvas.SizeChanged += (s, e) => Redraw();
        }

        private static void Attach(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (CartesianChart)d;
            if (e.OldValue is INotifyCollectionChanged o) o.CollectionChanged -= chart.OnCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged n) n.CollectionChanged += chart.OnCollectionChanged;
            chart.Redraw();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Redraw();

        private ChartPoint Map(object p) => Series?.Configuration is IPointMapper m ? m.Map(p)
            : p is ObservablePoint o ? new ChartPoint { X = o.X, Y = o.Y, Instance = p } : new ChartPoint { X = double.NaN, Y = double.NaN };

        private static (double, double) Range(Axis axis, IEnumerable<double> values)
        {
            var finite = values.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).DefaultIfEmpty(0).ToArray();
            double min = axis == null || double.IsNaN(axis.MinValue) ? finite.Min() : axis.MinValue;
            double max = axis == null || double.IsNaN(axis.MaxValue) ? finite.Max() : axis.MaxValue;
            return max > min ? (min, max) : (min, min + 1);
        }

        /// <summary>Draws the axes (range, end labels, title, sections), each series as a polyline and the legend.</summary>
        internal void Redraw()
        {
            canvas.Children.Clear();
            legend.Children.Clear();
            legend.Visibility = LegendLocation == LegendLocation.None ? Visibility.Collapsed : Visibility.Visible;
            double w = canvas.ActualWidth, h = canvas.ActualHeight;
            var ax = AxisX?.FirstOrDefault();
            var ay = AxisY?.FirstOrDefault();
            foreach (var a in (AxisX ?? new AxesCollection()).Concat(AxisY ?? new AxesCollection())) a.Owner = this;
            if (w <= 0 || h <= 0) return;
            var lines = (Series ?? new SeriesCollection()).OfType<LineSeries>()
                .Select(s => (s, pts: ((IEnumerable)s.Values ?? new object[0]).Cast<object>().Select(Map).ToArray())).ToArray();
            var (x0, x1) = Range(ax, lines.SelectMany(l => l.pts.Select(p => p.X)));
            var (y0, y1) = Range(ay, lines.SelectMany(l => l.pts.Select(p => p.Y)));
            const double left = 50, bottom = 30, pad = 10;
            double Sx(double x) => left + (x - x0) / (x1 - x0) * (w - left - pad);
            double Sy(double y) => h - bottom - (y - y0) / (y1 - y0) * (h - bottom - pad);

            canvas.Children.Add(new Line { X1 = left, Y1 = pad, X2 = left, Y2 = h - bottom, Stroke = Brushes.Gray });
            canvas.Children.Add(new Line { X1 = left, Y1 = h - bottom, X2 = w - pad, Y2 = h - bottom, Stroke = Brushes.Gray });
            void Text(string t, double x, double y) { var tb = new TextBlock { Text = t, FontSize = 10 }; Canvas.SetLeft(tb, x); Canvas.SetTop(tb, y); canvas.Children.Add(tb); }
            Text(ax?.Label(x0) ?? "", left, h - bottom + 2);
            Text(ax?.Label(x1) ?? "", w - pad - 30, h - bottom + 2);
            Text(ay?.Label(y0) ?? "", 2, h - bottom - 12);
            Text(ay?.Label(y1) ?? "", 2, pad);
            Text(ax?.Title?.Trim() ?? "", left + (w - left) / 2 - 20, h - 14);
            Text(ay?.Title ?? "", 2, h / 2);
            // Only the first x axis's sections are drawn, as single lines at Value, and y-axis
            // sections are not drawn; SectionWidth and Fill are ignored here, unlike LiveCharts,
            // which fills a band SectionWidth wide.
            foreach (var sec in ax?.Sections ?? new List<AxisSection>())
            {
                canvas.Children.Add(new Line { X1 = Sx(sec.Value), X2 = Sx(sec.Value), Y1 = pad, Y2 = h - bottom,
                    Stroke = sec.Stroke, StrokeThickness = sec.StrokeThickness, StrokeDashArray = sec.StrokeDashArray });
            }
            foreach (var (s, pts) in lines)
            {
                if (s.Visibility != Visibility.Visible) continue;
                // A series without a Stroke draws no visible line here, unlike LiveCharts, which
                // takes a colour from the default colours; LineSmoothness, Fill and PointGeometry
                // are ignored, so lines are straight and unfilled, with no point markers.
                var line = new Polyline { Stroke = s.Stroke, StrokeThickness = s.StrokeThickness };
                foreach (var p in pts.Where(p => !double.IsNaN(p.X) && !double.IsNaN(p.Y)))
                    line.Points.Add(new Point(Sx(p.X), Sy(p.Y)));
                canvas.Children.Add(line);
                var item = new StackPanel { Orientation = Orientation.Horizontal };
                item.Children.Add(new Rectangle { Width = 12, Height = 3, Fill = s.Stroke, Margin = new Thickness(0, 0, 4, 0) });
                item.Children.Add(new TextBlock { Text = s.Title });
                legend.Children.Add(item);
            }
        }
    }
}
