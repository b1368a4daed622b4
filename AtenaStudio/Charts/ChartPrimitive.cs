using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Swordfish.WPF.Charts
{
	/// <summary>
	/// One line of an XYLineChart: its points, the analysis step of each point and how it is drawn.
	/// </summary>
	public class ChartPrimitive
	{
		private readonly List<Point> points = new List<Point>();
		private readonly List<double> steps = new List<double>();

		public ChartPrimitive()
		{
			Color = Colors.Black;
			LineThickness = 1.0;
			ShowInLegend = true;
		}

		public string Label { get; set; }
		public Color Color { get; set; }
		public double LineThickness { get; set; }
		public bool Filled { get; set; }
		public bool Dashed { get; set; }
		public bool ShowInLegend { get; set; }

		public IList<Point> Points => points;
		public IList<double> Steps => steps;

		public void AddPoint(double x, double y)
		{
			points.Add(new Point(x, y));
		}

		public void AddStep(double step)
		{
			steps.Add(step);
		}
	}
}
