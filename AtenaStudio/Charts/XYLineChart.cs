/*
 * Draws line charts directly in OnRender, without child elements, from a list of ChartPrimitive
 * lines. RedrawPlotLines turns the data and manual settings into axis limits and a grid spacing
 * and raises change events. OnRender then lays out the title, labels, notes and plot area, and
 * draws the grid, lines, marks and legend inside the limits. Mouse handlers keep an optional zoom
 * window over those limits. They use the plot area stored by the last render to map screen points
 * back to data. Adding or removing lines redraws automatically, but adding points to an existing
 * line needs RedrawPlotLines.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Swordfish.WPF.Charts
{
	/// <summary>
	/// A chart of x-y lines with title, axis labels, grid, legend and notes. Each axis takes its
	/// limits and its grid spacing from the data unless a manual value is set. The mouse wheel or
	/// the right button zooms, the left button pans, the middle button or a double-click resets.
	/// </summary>
	public class XYLineChart : Control
	{
		/// <summary>
		/// Outer padding in device-independent pixels; a chart smaller than four margins in either
		/// direction draws only its background.
		/// </summary>
		private const double margin = 10.0;

		private readonly ObservableCollection<ChartPrimitive> primitives = new ObservableCollection<ChartPrimitive>();

		// Limits and spacing currently shown.
		private double xMin = 0.0, xMax = 1.0, yMin = 0.0, yMax = 1.0;
		/// <summary>
		/// Grid spacing computed by RedrawPlotLines from the full limits. OnRender computes its own
		/// spacing from the shown window.
		/// </summary>
		private double xAutoUnit = 0.2, yAutoUnit = 0.2;
		// Manual values set by the owner.
		private double xManualMin, xManualMax = 1.0, yManualMin, yManualMax = 1.0;
		/// <summary>
		/// Used only when the matching UseAutoUnitDistance flag is false and the value is above
		/// zero; otherwise the automatic spacing applies.
		/// </summary>
		private double xManualUnit, yManualUnit;
		// Zoom and pan as a window on the limits: null when not zoomed.
		private Rect? zoomWindow;
		/// <summary>
		/// Last mouse position of a left-button drag, in screen coordinates; null when no drag is
		/// in progress.
		/// </summary>
		private Point? dragStart;
		/// <summary>
		/// Stored by every render so that zoom and pan can convert screen points to data; empty
		/// before the first render.
		/// </summary>
		private Rect plotArea;

		private string title, xAxisLabel, yAxisLabel;
		private string[] subNotes;
		private bool switchYValuesOrientation, drawBorder, drawBorderArroundWindow;
		private double gridLineThickness, pointSize;
		private int? highlightedPoint;

		/// <summary>
		/// All limits and spacings start automatic, and clipping keeps the drawing inside the
		/// control's bounds.
		/// </summary>
		public XYLineChart()
		{
			Background = Brushes.White;
			Foreground = Brushes.Black;
			ClipToBounds = true;
			UseXAutoUnitDistance = UseYAutoUnitDistance = true;
			UseXAutoMinValue = UseXAutoMaxValue = UseYAutoMinValue = UseYAutoMaxValue = true;
			GridLineThickness = 1.0;
			// Only adding or removing lines triggers this; changes inside a line do not.
			primitives.CollectionChanged += (s, e) => InvalidateVisual();
		}

		/// <summary>
		/// Raised by RedrawPlotLines only when an automatic spacing changed.
		/// </summary>
		public event EventHandler UnitDistanceChanged;
		/// <summary>
		/// Raised by RedrawPlotLines only when one of the four limits changed.
		/// </summary>
		public event Action MinMaxValueChanged;

		public ObservableCollection<ChartPrimitive> Primitives => primitives;

		/// <summary>
		/// Text and style setters invalidate immediately, so the change shows on the next render.
		/// </summary>
		public string Title { get => title; set { title = value; InvalidateVisual(); } }
		public string XAxisLabel { get => xAxisLabel; set { xAxisLabel = value; InvalidateVisual(); } }
		public string YAxisLabel { get => yAxisLabel; set { yAxisLabel = value; InvalidateVisual(); } }
		public string[] SubNotes { get => subNotes; set { subNotes = value; InvalidateVisual(); } }

		/// <summary>
		/// Plain properties: a flip takes effect only at the next render.
		/// </summary>
		public bool FlipXAxis { get; set; }
		public bool FlipYAxis { get; set; }
		/// <summary>Writes the y-axis values turned upright along the axis.</summary>
		public bool SwitchYValuesOrientation { get => switchYValuesOrientation; set { switchYValuesOrientation = value; InvalidateVisual(); } }
		/// <summary>Draws a frame round the plot area.</summary>
		public bool DrawBorder { get => drawBorder; set { drawBorder = value; InvalidateVisual(); } }
		/// <summary>Draws a frame round the whole chart.</summary>
		public bool DrawBorderArroundWindow { get => drawBorderArroundWindow; set { drawBorderArroundWindow = value; InvalidateVisual(); } }
		public double GridLineThickness { get => gridLineThickness; set { gridLineThickness = value; InvalidateVisual(); } }
		/// <summary>Size of the marks drawn at each point; 0 draws none.</summary>
		public double PointSize { get => pointSize; set { pointSize = value; InvalidateVisual(); } }
		/// <summary>Index of the point marked on every line, or null.</summary>
		public int? HighlightedPoint { get => highlightedPoint; set { highlightedPoint = value; InvalidateVisual(); } }
		/// <summary>Draws each legend row's line sample before its label.</summary>
		public bool ShowRowPrefix { get; set; } = true;

		/// <summary>
		/// The auto-limit flags are read by RedrawPlotLines; the auto-spacing flags are read by
		/// OnRender.
		/// </summary>
		public bool UseXAutoUnitDistance { get; set; }
		public bool UseYAutoUnitDistance { get; set; }
		public bool UseXAutoMinValue { get; set; }
		public bool UseXAutoMaxValue { get; set; }
		public bool UseYAutoMinValue { get; set; }
		public bool UseYAutoMaxValue { get; set; }

		/// <summary>
		/// Setting a manual spacing does not redraw; the value is used from the next render on.
		/// </summary>
		public double XManualUnitDistance { get => xManualUnit; set => xManualUnit = value; }
		public double YManualUnitDistance { get => yManualUnit; set => yManualUnit = value; }
		public double XAutoUnitDistance => xAutoUnit;
		public double YAutoUnitDistance => yAutoUnit;

		/// <summary>Reads the limit shown; writing sets the manual limit and draws again.</summary>
		public double XManualMinValue { get => xMin; set { xManualMin = value; RedrawPlotLines(); } }
		/// <summary>
		/// The getter returns the limit actually shown, which differs from the stored manual value
		/// while the auto flag is on.
		/// </summary>
		public double XManualMaxValue { get => xMax; set { xManualMax = value; RedrawPlotLines(); } }
		public double YManualMinValue { get => yMin; set { yManualMin = value; RedrawPlotLines(); } }
		public double YManualMaxValue { get => yMax; set { yManualMax = value; RedrawPlotLines(); } }

		/// <summary>
		/// Recomputes the limits and the grid spacing from the lines and the manual settings, tells
		/// the owner what changed and draws again.
		/// </summary>
		public void RedrawPlotLines()
		{
			// The old values are kept so that each event fires only on a real change.
			double oldXMin = xMin, oldXMax = xMax, oldYMin = yMin, oldYMax = yMax;
			double oldXUnit = xAutoUnit, oldYUnit = yAutoUnit;

			// The limits span the points of all lines together. With no points the data range
			// defaults to 0..1.
			var points = primitives.SelectMany(p => p.Points).ToList();
			double dataXMin = points.Count > 0 ? points.Min(p => p.X) : 0.0;
			double dataXMax = points.Count > 0 ? points.Max(p => p.X) : 1.0;
			double dataYMin = points.Count > 0 ? points.Min(p => p.Y) : 0.0;
			double dataYMax = points.Count > 0 ? points.Max(p => p.Y) : 1.0;

			// Each limit is chosen on its own, so one end can be automatic while the other is
			// manual.
			xMin = UseXAutoMinValue ? dataXMin : xManualMin;
			xMax = UseXAutoMaxValue ? dataXMax : xManualMax;
			yMin = UseYAutoMinValue ? dataYMin : yManualMin;
			yMax = UseYAutoMaxValue ? dataYMax : yManualMax;
			// Guarantees a positive range before niceUnit takes its logarithm.
			widen(ref xMin, ref xMax);
			widen(ref yMin, ref yMax);

			// Example: x limits 0..13 give raw 2.6, so the spacing is 2.
			xAutoUnit = niceUnit(xMax - xMin);
			yAutoUnit = niceUnit(yMax - yMin);

			if (oldXUnit != xAutoUnit || oldYUnit != yAutoUnit)
				UnitDistanceChanged?.Invoke(this, EventArgs.Empty);
			if (oldXMin != xMin || oldXMax != xMax || oldYMin != yMin || oldYMax != yMax)
				MinMaxValueChanged?.Invoke();

			// The zoom window is kept; a zoomed chart stays zoomed after new data arrives.
			InvalidateVisual();
		}

		/// <summary>
		/// Swaps reversed limits and pads an empty or near-empty range. Example: 5..5 becomes
		/// 4.5..5.5, and 0..0 becomes -1..1.
		/// </summary>
		private static void widen(ref double min, ref double max)
		{
			if (max < min)
			{
				double t = min; min = max; max = t;
			}
			// The relative test also catches ranges that differ only by rounding noise.
			if (max - min <= Math.Abs(max) * 1e-12 || max == min)
			{
				// The padding is 10 % of the value, or 1 when the value is zero.
				double d = max == 0.0 ? 1.0 : Math.Abs(max) * 0.1;
				min -= d;
				max += d;
			}
		}

		/// <summary>A spacing of 1, 2 or 5 times a power of ten giving about five grid lines.</summary>
		private static double niceUnit(double range)
		{
			// Example: range 0.3 gives raw 0.06 and power 0.01; f is then 6, which rounds to 5, so
			// the spacing is 0.05.
			double raw = range / 5.0;
			double power = Math.Pow(10.0, Math.Floor(Math.Log10(raw)));
			double f = raw / power;
			// The cut points 1.5, 3.5 and 7.5 pick the nearest of 1, 2, 5 or 10.
			return (f < 1.5 ? 1.0 : f < 3.5 ? 2.0 : f < 7.5 ? 5.0 : 10.0) * power;
		}

		private Rect shownWindow()
		{
			// The Rect is built from two corners, so Top holds the smaller y value.
			return zoomWindow ?? new Rect(new Point(xMin, yMin), new Point(xMax, yMax));
		}

		/// <summary>
		/// Maps a data point linearly into the plot area. Screen y grows downward, so y is inverted
		/// unless FlipYAxis is set.
		/// </summary>
		private Point toScreen(Point p, Rect window)
		{
			double fx = (p.X - window.Left) / window.Width;
			double fy = (p.Y - window.Top) / window.Height;
			if (FlipXAxis) fx = 1.0 - fx;
			if (!FlipYAxis) fy = 1.0 - fy;
			return new Point(plotArea.Left + fx * plotArea.Width, plotArea.Top + fy * plotArea.Height);
		}

		/// <summary>
		/// A null string renders as empty text, so unset titles and labels take no space.
		/// </summary>
		private FormattedText text(string s, double size, FontWeight weight)
		{
			return new FormattedText(s ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
				new Typeface(FontFamily, FontStyle, weight, FontStretch), size, Foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
		}

		protected override void OnRender(DrawingContext dc)
		{
			var all = new Rect(0, 0, ActualWidth, ActualHeight);
			dc.DrawRectangle(Background, DrawBorderArroundWindow ? new Pen(Foreground, 1.0) : null, all);
			if (ActualWidth < 4 * margin || ActualHeight < 4 * margin)
				return;

			Rect window = shownWindow();
			// The spacing follows the shown window, so zooming in refines the grid. A manual
			// spacing of zero or less falls back to automatic.
			double unitX = UseXAutoUnitDistance || xManualUnit <= 0 ? niceUnit(window.Width) : xManualUnit;
			double unitY = UseYAutoUnitDistance || yManualUnit <= 0 ? niceUnit(window.Height) : yManualUnit;
			// Too many grid lines would draw nothing readable.
			if (window.Width / unitX > 200) unitX = niceUnit(window.Width);
			// Example: a manual spacing of 0.01 over a width of 10 would give 1000 lines, so
			// niceUnit(10) = 2 is used instead.
			if (window.Height / unitY > 200) unitY = niceUnit(window.Height);

			var titleText = text(title, FontSize * 1.3, FontWeights.Bold);
			var xLabel = text(xAxisLabel, FontSize, FontWeight);
			var yLabel = text(yAxisLabel, FontSize, FontWeight);
			// A wide scientific value sets the room reserved for axis values.
			var sample = text("-0.000E+00", FontSize, FontWeight);
			// Turned values need only one line height of room, not their text width.
			double yValuesWidth = SwitchYValuesOrientation ? sample.Height : sample.Width;
			var notes = (subNotes ?? new string[0]).Select(n => text(n, FontSize * 0.85, FontWeights.Normal)).ToList();
			double notesHeight = notes.Sum(n => n.Height);

			// From left to right: the margin, the turned y label, the y values, then a small gap.
			double left = margin + yLabel.Height + yValuesWidth + 6;
			double top = margin + titleText.Height + 4;
			double bottom = ActualHeight - margin - notesHeight - xLabel.Height - sample.Height - 6;
			// On the right, half a value width is left free so the last x value, centred on the
			// edge, still fits. Math.Max keeps the area at least 1 px wide and tall.
			plotArea = new Rect(new Point(left, top), new Point(Math.Max(left + 1, ActualWidth - margin - sample.Width / 2), Math.Max(top + 1, bottom)));

			dc.DrawText(titleText, new Point((ActualWidth - titleText.Width) / 2, margin));
			dc.DrawText(xLabel, new Point(plotArea.Left + (plotArea.Width - xLabel.Width) / 2, plotArea.Bottom + sample.Height + 4));
			// Rotating by -90 degrees around the label's starting point makes it read bottom to
			// top, centred along the plot height.
			dc.PushTransform(new RotateTransform(-90, margin, plotArea.Top + (plotArea.Height + yLabel.Width) / 2));
			dc.DrawText(yLabel, new Point(margin, plotArea.Top + (plotArea.Height + yLabel.Width) / 2));
			dc.Pop();
			// Notes are stacked in the space reserved at the bottom.
			double noteTop = ActualHeight - margin - notesHeight;
			foreach (var note in notes)
			{
				dc.DrawText(note, new Point(margin, noteTop));
				noteTop += note.Height;
			}

			// Grid and values.
			var gridPen = new Pen(Brushes.LightGray, GridLineThickness);
			// The first line is the first multiple of the spacing at or after the left edge. The
			// tiny tolerance keeps a line that lands on the right edge despite rounding.
			for (double x = Math.Ceiling(window.Left / unitX) * unitX; x <= window.Right + unitX * 1e-9; x += unitX)
			{
				double sx = toScreen(new Point(x, window.Top), window).X;
				dc.DrawLine(gridPen, new Point(sx, plotArea.Top), new Point(sx, plotArea.Bottom));
				var value = text(formatValue(x, unitX), FontSize, FontWeight);
				dc.DrawText(value, new Point(sx - value.Width / 2, plotArea.Bottom + 2));
			}
			for (double y = Math.Ceiling(window.Top / unitY) * unitY; y <= window.Bottom + unitY * 1e-9; y += unitY)
			{
				double sy = toScreen(new Point(window.Left, y), window).Y;
				dc.DrawLine(gridPen, new Point(plotArea.Left, sy), new Point(plotArea.Right, sy));
				var value = text(formatValue(y, unitY), FontSize, FontWeight);
				if (SwitchYValuesOrientation)
				{
					// The rotation pivots on the text's origin, so the turned value ends centred
					// on its grid line.
					dc.PushTransform(new RotateTransform(-90, plotArea.Left - 2 - value.Height, sy + value.Width / 2));
					dc.DrawText(value, new Point(plotArea.Left - 2 - value.Height, sy + value.Width / 2));
					dc.Pop();
				}
				else
				{
					dc.DrawText(value, new Point(plotArea.Left - 4 - value.Width, sy - value.Height / 2));
				}
			}
			if (DrawBorder)
				dc.DrawRectangle(null, new Pen(Foreground, 1.0), plotArea);

			// Lines.
			dc.PushClip(new RectangleGeometry(plotArea));
			// Lines are drawn in list order inside the clip, so later lines cover earlier ones.
			foreach (var primitive in primitives)
			{
				// A line without points is skipped; a single point still starts a figure.
				if (primitive.Points.Count == 0)
					continue;
				var brush = new SolidColorBrush(primitive.Color);
				var pen = new Pen(brush, primitive.LineThickness);
				if (primitive.Dashed)
					pen.DashStyle = DashStyles.Dash;
				var geometry = new StreamGeometry();
				using (var ctx = geometry.Open())
				{
					// A filled line also closes back to its first point, so it encloses an area.
					ctx.BeginFigure(toScreen(primitive.Points[0], window), primitive.Filled, primitive.Filled);
					ctx.PolyLineTo(primitive.Points.Skip(1).Select(p => toScreen(p, window)).ToList(), true, true);
				}
				dc.DrawGeometry(primitive.Filled ? brush : null, pen, geometry);

				// Marks use the line's colour at every point.
				if (PointSize > 0)
				{
					foreach (var p in primitive.Points)
						dc.DrawEllipse(brush, null, toScreen(p, window), PointSize / 2, PointSize / 2);
				}
				// The index is checked against each line separately; lines shorter than it get no
				// mark.
				if (HighlightedPoint.HasValue && HighlightedPoint.Value >= 0 && HighlightedPoint.Value < primitive.Points.Count)
				{
					// The radius is at least 4 plus the line thickness, so the ring stays visible
					// around thick lines.
					double r = Math.Max(PointSize, 4.0 + primitive.LineThickness);
					dc.DrawEllipse(null, new Pen(brush, 2.0), toScreen(primitive.Points[HighlightedPoint.Value], window), r, r);
				}
			}
			// Removes the plot-area clip so the legend and later drawing are not clipped.
			dc.Pop();

			// Legend in the top right corner of the plot.
			var legend = primitives.Where(p => p.ShowInLegend && !string.IsNullOrEmpty(p.Label)).ToList();
			// Only lines with ShowInLegend set and a non-empty label are listed.
			if (legend.Count > 0)
			{
				var labels = legend.Select(p => text(p.Label, FontSize, FontWeight)).ToList();
				double rowHeight = labels.Max(l => l.Height);
				// The 30 extra pixels hold the 18 px line sample (from 4 to 22) and the gap before
				// the text at 26.
				double width = labels.Max(l => l.Width) + 30;
				var box = new Rect(plotArea.Right - width - 6, plotArea.Top + 6, width, rowHeight * legend.Count + 4);
				dc.DrawRectangle(Background, new Pen(Brushes.Gray, 1.0), box);
				for (int i = 0; i < legend.Count; i++)
				{
					double y = box.Top + 2 + i * rowHeight + rowHeight / 2;
					if (ShowRowPrefix)
						dc.DrawLine(new Pen(new SolidColorBrush(legend[i].Color), Math.Max(1.0, legend[i].LineThickness)), new Point(box.Left + 4, y), new Point(box.Left + 22, y));
					dc.DrawText(labels[i], new Point(box.Left + 26, y - rowHeight / 2));
				}
			}
		}

		/// <summary>
		/// Values within a billionth of a spacing from zero show as 0, which hides the rounding
		/// left by repeated additions.
		/// </summary>
		private static string formatValue(double value, double unit)
		{
			if (Math.Abs(value) < unit * 1e-9)
				value = 0.0;
			double magnitude = Math.Abs(value);
			// Example: 250000 becomes "2.5E+05"; 0.0004 also switches to scientific form; 12.5
			// stays "12.5".
			if (magnitude != 0.0 && (magnitude >= 1e5 || magnitude < 1e-3))
				return value.ToString("0.###E+00", CultureInfo.CurrentCulture);
			return value.ToString("G6", CultureInfo.CurrentCulture);
		}

		#region Zoom and pan

		/// <summary>
		/// Exact inverse of toScreen for the same window and plot area.
		/// </summary>
		private Point toData(Point screen, Rect window)
		{
			double fx = (screen.X - plotArea.Left) / plotArea.Width;
			double fy = (screen.Y - plotArea.Top) / plotArea.Height;
			if (FlipXAxis) fx = 1.0 - fx;
			if (!FlipYAxis) fy = 1.0 - fy;
			return new Point(window.Left + fx * window.Width, window.Top + fy * window.Height);
		}

		/// <summary>
		/// Scales the window around the data point under the cursor so that point stays put.
		/// Example: window 0..10 with the cursor at 5 and factor 0.8 gives 1..9.
		/// </summary>
		private void zoom(Point screen, double factor)
		{
			// Does nothing before the first render has set a plot area.
			if (plotArea.Width <= 0 || plotArea.Height <= 0)
				return;
			Rect window = shownWindow();
			Point centre = toData(screen, window);
			zoomWindow = new Rect(new Point(centre.X - (centre.X - window.Left) * factor, centre.Y - (centre.Y - window.Top) * factor),
				new Size(window.Width * factor, window.Height * factor));
			InvalidateVisual();
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			// 1.25 is the inverse of 0.8, so one wheel step back undoes one step forward.
			zoom(e.GetPosition(this), e.Delta > 0 ? 0.8 : 1.25);
			e.Handled = true;
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			// The middle button or a double-click clears the zoom window, returning to the full
			// limits.
			if (e.ChangedButton == MouseButton.Middle || (e.ChangedButton == MouseButton.Left && e.ClickCount == 2))
			{
				zoomWindow = null;
				InvalidateVisual();
			}
			else if (e.ChangedButton == MouseButton.Right)
			{
				zoom(e.GetPosition(this), 0.8);
			}
			else if (e.ChangedButton == MouseButton.Left)
			{
				// The mouse is captured so the drag continues even when the pointer leaves the
				// control.
				dragStart = e.GetPosition(this);
				CaptureMouse();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragStart == null || plotArea.Width <= 0 || plotArea.Height <= 0)
				return;
			Point now = e.GetPosition(this);
			Rect window = shownWindow();
			// Moving the window opposite to the mouse makes the content follow the pointer.
			Vector shift = toData(dragStart.Value, window) - toData(now, window);
			window.Offset(shift);
			zoomWindow = window;
			// The start point moves along, so each mouse move applies only its own step.
			dragStart = now;
			InvalidateVisual();
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			// The capture is released only for the left-button drag that set it.
			if (e.ChangedButton == MouseButton.Left && dragStart != null)
			{
				dragStart = null;
				ReleaseMouseCapture();
			}
		}

		#endregion
	}
}
