// Stand-in for LiveCharts 0.9 core types (SeriesCollection, AxesCollection, ChartValues, ChartPoint,
// ObservablePoint, Mappers.Xy, ISeriesView, LegendLocation): only what SystemIdentifier.FE uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LiveCharts.Configurations;
using LiveCharts.Definitions.Series;

namespace LiveCharts
{
    public enum LegendLocation { None, Top, Bottom, Left, Right }

    /// <summary>The series of a chart; the mapper (if given) turns each point into chart coordinates.</summary>
    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
        public SeriesCollection() { }
        public SeriesCollection(object configuration) { Configuration = configuration; }
        public object Configuration { get; set; }
    }

    /// <summary>Values of a series (ChartValues of any point type).</summary>
    public interface IChartValues : System.Collections.IEnumerable { }

    public class AxesCollection : ObservableCollection<Wpf.Axis> { }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
        public ChartValues() { }
        public ChartValues(IEnumerable<T> values) : base(values) { }
    }

    /// <summary>A drawn point, as handed to label functions.</summary>
    public class ChartPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public object Instance { get; set; }
    }
}

namespace LiveCharts.Defaults
{
    public class ObservablePoint
    {
        public ObservablePoint() { }
        public ObservablePoint(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace LiveCharts.Configurations
{
    public interface IPointMapper
    {
        ChartPoint Map(object point);
    }

    public class CartesianMapper<T> : IPointMapper
    {
        private Func<T, double> x = p => 0, y = p => 0;
        public CartesianMapper<T> X(Func<T, double> f) { x = f; return this; }
        public CartesianMapper<T> Y(Func<T, double> f) { y = f; return this; }
        public ChartPoint Map(object point) => new ChartPoint { X = x((T)point), Y = y((T)point), Instance = point };
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>() => new CartesianMapper<T>();
    }
}

namespace LiveCharts.Definitions.Series
{
    public interface ISeriesView
    {
        string Title { get; set; }
    }
}
