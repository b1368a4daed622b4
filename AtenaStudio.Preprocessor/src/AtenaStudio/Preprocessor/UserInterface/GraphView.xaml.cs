/*
 * Draws an analytic function as a line chart, one line per vertical series plotted against the
 * shared horizontal series. Assigning Function sets up the constant-multiplier check box and then
 * calls Refresh, which rebuilds the title, both axis labels and the axis ranges before redrawing
 * the lines. UpdateLabels and UpdateLines let callers redo only one half. Toggling the check box
 * writes the choice back to the function and redraws. The chart can also be copied to the
 * clipboard or rendered to a bitmap.
 */
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using Swordfish.WPF.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for GraphView.xaml
	/// </summary>
	public partial class GraphView : UserControl
	{
		#region Private fields

		/// <summary>
		/// Every label and range helper reads this without a null check, so they run only after a
		/// non-null function is assigned.
		/// </summary>
		private AmFunction function;

		#endregion Private fields

		#region Constructors

		public GraphView()
		{
			InitializeComponent();

			xyLineChart.SubNotes = new[] { "Mouse Wheel Or Right Mouse Button To Zoom, Left Mouse Button To Pan.", "Mouse Middle Button Or Double-Click To Reset." };
			xyLineChart.Focusable = true;

			// The check box stays hidden until a function that supports multiplying by a constant
			// is assigned.
			multiplyByConstant.Visibility = Visibility.Collapsed;
		}

		#endregion Constructors

		#region Public properties

		public AmFunction Function
		{
			get { return function; }
			set
			{
				if (function != value)
				{
					function = value;
					if (function != null)
					{
						// The box mirrors the function's stored choice, so switching between
						// functions restores each one's own setting.
						multiplyByConstant.Visibility = function.IsMultipliedByConstant ? Visibility.Visible : Visibility.Collapsed;
						multiplyByConstant.IsChecked = function.IsDrawnMultipliedByConstant;
					}
					else
						multiplyByConstant.Visibility = Visibility.Collapsed;
					// Refresh dereferences the function throughout, so only a non-null value
					// triggers a redraw.
					if (function != null)
						Refresh();
				}
			}
		}

		#endregion Public properties

		#region Public methods

		public void CopyToClipboard(int width, int height)
		{
			string[] notes = xyLineChart.SubNotes;
			// The zoom and pan hints are removed while copying, so they are left out of the copied
			// image, and are then put back.
			xyLineChart.SubNotes = null;

			// A width or height of zero or less falls back to the plot's current on-screen size.
			double actualWidth = (width <= 0) ? plotToCopy.ActualWidth : width;
			double actualHeight = (height <= 0) ? plotToCopy.ActualHeight : height;

			ChartUtilities.CopyChartToClipboard(plotToCopy, xyLineChart, actualWidth, actualHeight);
			xyLineChart.SubNotes = notes;
		}

		public System.Drawing.Bitmap TakeScreenShot(int width, int height)
		{
			return ChartUtilities.CopyFrameworkElementToBitmap(plotToCopy, width, height);
		}

		#endregion Public methods

		#region Private methods

		private void changeTitle()
		{
			xyLineChart.Title = function.Name.TrimText();
		}

		private void changeHorizontalAxisLabel()
		{
			string xAxisLabel = function.HorizontalSeries.Name;
			// A series named "Time" with unit "s" gives "Time [s]"; a null unit adds no brackets.
			xAxisLabel += (function.HorizontalSeries.Unit != null) ? " [" + function.HorizontalSeries.Unit + "]" : string.Empty;
			xyLineChart.XAxisLabel = xAxisLabel.TrimText();
		}

		private void changeVerticalAxisLabel()
		{
			// With automatic labels, the label joins every shown series; otherwise the function's
			// fixed label is used.
			if (function.AutoUpdateLabels)
			{
				List<string> yAxisLabel = new List<string>();
				foreach (AmFunctionVerticalSeries verticalSeries in function.VerticalSeries.Where(fs => fs.IsShown))
				{
					string seriesUnit;
					// When the drawn values are scaled, the unit includes the constant's unit:
					// "kN" with constant unit "m" becomes "kN * m", while "-" or an empty unit
					// becomes just "m".
					if (function.IsMultipliedByConstant && function.FunctionConstantUnit != null && function.IsDrawnMultipliedByConstant)
					{
						if ((verticalSeries.Unit == "-") || string.IsNullOrEmpty(verticalSeries.Unit))
							seriesUnit = function.FunctionConstantUnit;
						else
							seriesUnit = string.Format("{0} * {1}", verticalSeries.Unit, function.FunctionConstantUnit);
					}
					else
						seriesUnit = verticalSeries.Unit;
					string verticalSeriesLabel = verticalSeries.Name;
					verticalSeriesLabel += (seriesUnit != null) ? " [" + seriesUnit + "]" : string.Empty;
					yAxisLabel.Add(verticalSeriesLabel);
				}
				// Two shown series give, for example, "Force [kN]; Moment [kNm]".
				xyLineChart.YAxisLabel = string.Join("; ", yAxisLabel.ToArray()).TrimText();
			}
			else
			{
				xyLineChart.YAxisLabel = function.VerticalAxisLabel;
			}
		}

		private void changeAxisRange()
		{
			// A null limit switches that end of the axis to automatic; the fallback manual values
			// 0 and 1 are then not used.
			xyLineChart.UseXAutoMinValue = function.MinAxisX == null; xyLineChart.XManualMinValue = function.MinAxisX ?? 0;
			xyLineChart.UseXAutoMaxValue = function.MaxAxisX == null; xyLineChart.XManualMaxValue = function.MaxAxisX ?? 1;
			xyLineChart.UseYAutoMinValue = function.MinAxisY == null; xyLineChart.YManualMinValue = function.MinAxisY ?? 0;
			xyLineChart.UseYAutoMaxValue = function.MaxAxisY == null; xyLineChart.YManualMaxValue = function.MaxAxisY ?? 1;
		}

		#endregion Private methods

		#region Public methods

		public void Refresh()
		{
			changeTitle();
			changeHorizontalAxisLabel();
			changeVerticalAxisLabel();
			changeAxisRange();

			UpdateLines();
		}

		public void UpdateLabels()
		{
			changeTitle();
			changeHorizontalAxisLabel();
			changeVerticalAxisLabel();
		}

		public void UpdateLines()
		{
			// The finally block redraws even on the early returns, so clearing the chart with no
			// function still leaves it empty on screen.
			try
			{
				if (xyLineChart == null)
					return;

				xyLineChart.Primitives.Clear();
				xyLineChart.GridLineThickness = 1;
				xyLineChart.DrawBorder = true;
				xyLineChart.ShowRowPrefix = true;

				if (function == null)
					return;
				// Point markers are two units wide when shown and are hidden with size zero.
				xyLineChart.PointSize = function.ShowPoints ? 2 : 0;

				foreach (AmFunctionVerticalSeries verticalSeries in function.VerticalSeries)
				{
					// Every series gets a line, but only shown series appear in the legend, and
					// the selected series is drawn four times thicker.
					ChartPrimitive cp = new ChartPrimitive
					{
						Label = verticalSeries.Name.TrimText(40),
						Filled = false,
						Dashed = false,
						ShowInLegend = verticalSeries.IsShown,
						LineThickness = verticalSeries.IsSelected ? 4 : 1,
						Color = verticalSeries.Color
					};
					double sum = 0;
					double functionConstant;
					// The constant is converted into the user's display units only when it has a
					// unit.
					if (!string.IsNullOrEmpty(function.FunctionConstantUnit))
						functionConstant = UnitsConverter.ConvertToUserUnits(function.FunctionConstantUnit, function.FunctionConstant);
					else
						functionConstant = function.FunctionConstant;
					// Indexes the horizontal values with the vertical series' index, so the
					// horizontal series must hold at least as many values as each vertical series.
					for (int i = 0; i < verticalSeries.Values.Count; i++)
					{
						// Pairs with NaN on either axis are skipped and, for running totals, add
						// nothing to the sum.
						if (double.IsNaN(function.HorizontalSeries.Values[i]) || double.IsNaN(verticalSeries.Values[i]))
							continue;

						if (function.FunctionType == AmFunctionType.Total)
						{
							if (Function.IsDrawnMultipliedByConstant)
								cp.AddPoint(function.HorizontalSeries.Values[i], verticalSeries.Values[i] * functionConstant);
							else
								cp.AddPoint(function.HorizontalSeries.Values[i], verticalSeries.Values[i]);
						}
						else
						{
							// Any type other than Total plots a running total: values 1, 2, 3
							// give 1, 3, 6, each scaled by the constant first when that is
							// enabled.
							if (Function.IsDrawnMultipliedByConstant)
							{
								cp.AddPoint(function.HorizontalSeries.Values[i], verticalSeries.Values[i] * functionConstant + sum);
								sum += verticalSeries.Values[i] * functionConstant;
							}
							else
							{
								cp.AddPoint(function.HorizontalSeries.Values[i], verticalSeries.Values[i] + sum);
								sum += verticalSeries.Values[i];
							}
						}
						// Steps are one-based, so the first drawn pair is numbered 1.
						if (function.ShowPrefixForFocusedPoint)
							cp.AddStep(i + 1);
					}
					xyLineChart.Primitives.Add(cp);
				}
			}
			finally
			{
				// Redrawing here applies the cleared or rebuilt primitives and the new point size.
				xyLineChart.RedrawPlotLines();
			}
		}

		#endregion Public methods

		#region Events handlers

		/// <summary>
		/// Stores the choice on the function and rebuilds only the vertical label, whose units
		/// depend on it, and the lines.
		/// </summary>
		private void multiplyByConstant_Checked(object sender, RoutedEventArgs e)
		{
			function.IsDrawnMultipliedByConstant = multiplyByConstant.IsChecked.Value;
			changeVerticalAxisLabel();
			UpdateLines();
		}

		#endregion Events handlers
	}
}
