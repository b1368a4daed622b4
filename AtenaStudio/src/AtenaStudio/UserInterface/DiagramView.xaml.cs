/*
 * Renders a Diagram model on an xyLineChart and keeps the two in sync in both directions. Changes
 * to the model arrive through its PropertyChanged event and are routed by property name. Most go
 * to small methods that copy one setting onto the chart. Others go to UpdateLines, which rebuilds
 * every plotted line from the monitor data of the current analysis. When the chart recomputes its
 * automatic unit distances or axis limits, UpdateUnitDistances and UpdateMinMaxValue write them
 * back into the model for each axis in automatic mode. Refresh pushes every setting in one pass
 * and runs whenever a different Diagram is assigned.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using RennoVex;
using Swordfish.WPF.Charts;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for DiagramView.xaml
    /// </summary>
    public partial class DiagramView : UserControl
    {
        #region Public Properties

        private Diagram diagram;
        public Diagram Diagram
        {
            get => diagram;
            set
            {
                // Assigning the same instance does nothing. A different one moves the
                // PropertyChanged subscription from the old model to the new one, so a replaced
                // model no longer drives this view, and then pushes all the new model's settings
                // through Refresh.
                if (diagram != value)
                {
                    if (diagram != null)
                        diagram.PropertyChanged -= diagramPropertyChanged;

                    diagram = value;
                    
                    if (diagram != null)
                        diagram.PropertyChanged += diagramPropertyChanged;
                    Refresh();
                }
            }
        }

        private AnalysisStep activeStep;
        public AnalysisStep ActiveStep
        {
            get => activeStep;
            set
            {
                // Order matters: the monitor data is re-read first, then the lines are rebuilt
                // from it, and only then are the chart's automatic distances and limits copied
                // back into the model.
                if (activeStep != value)
                {
                    activeStep = value;
                    UpdateDiagramData();
                    UpdateLines();
                    UpdateUnitDistances();
                    UpdateMinMaxValue();
                }
            }
        }

        private bool drawBorderArroundWindow;
        public bool DrawBorderArroundWindow
        {
            get => drawBorderArroundWindow;
            set
            {
                if (drawBorderArroundWindow != value)
                {
                    drawBorderArroundWindow = value;
                    changeDrawBorderArroundWindow();
                }
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Raised after the chart title is updated from Diagram.Title; DiagramWindow handles it to
        /// refresh its document title.
        /// </summary>
        public event EventHandler TitleChanged;
        public DiagramView()
        {
            InitializeComponent();

            // Goes through the Diagram setter, so this already subscribes to a fresh default model
            // and runs Refresh on it.
            Diagram = new Diagram();
            // Set on the field, bypassing the property, so changeDrawBorderArroundWindow is not
            // called here and the chart keeps its own initial setting.
            drawBorderArroundWindow = false;
            xyLineChart.SubNotes = new string[] { "Mouse Wheel Or Right Mouse Button To Zoom, Left Mouse Button To Pan.", "Mouse Middle Button Or Double-Click To Reset." };

            xyLineChart.Focusable = true;

            // These subscriptions make chart-side recalculations flow back into the model, and the
            // two calls below copy the chart's initial values before any such event fires.
            xyLineChart.UnitDistanceChanged += (s, e) => UpdateUnitDistances();
            xyLineChart.MinMaxValueChanged += UpdateMinMaxValue;

            UpdateMinMaxValue();
            UpdateUnitDistances();
        }
        #endregion

        #region Public methods
        public void UpdateUnitDistances()
        {
            // Only axes in automatic mode are overwritten. For an axis in manual mode the model's
            // own distance stays, and it reaches the chart through changeXManualUnitDistance or
            // changeYManualUnitDistance instead.
            if (Diagram.UseXAutoUnitDistance)
                Diagram.XUnitDistance = xyLineChart.XAutoUnitDistance;

            if (Diagram.UseYAutoUnitDistance)
                Diagram.YUnitDistance = xyLineChart.YAutoUnitDistance;
        }

        public void UpdateMinMaxValue()
        {
            // For each limit in automatic mode, the model takes the chart's current manual min or
            // max value for that axis; limits in manual mode are left as the model has them.
            // Example: with only UseYAutoMaxValue set, just YMaxValue is copied.
            if (Diagram.UseXAutoMinValue)
                Diagram.XMinValue = xyLineChart.XManualMinValue;

            if (Diagram.UseYAutoMinValue)
                Diagram.YMinValue = xyLineChart.YManualMinValue;

            if (Diagram.UseXAutoMaxValue)
                Diagram.XMaxValue = xyLineChart.XManualMaxValue;

            if (Diagram.UseYAutoMaxValue)
                Diagram.YMaxValue = xyLineChart.YManualMaxValue;
        }

        public void CopyToClipboard(int width, int height)
        {
            // The chart's sub notes, the zoom and pan hints, are removed for the copy and put back
            // afterwards. Because the catch reports a failure and carries on, they are restored
            // after a failed copy as well.
            var subNotes = xyLineChart.SubNotes;
            xyLineChart.SubNotes = null;
            // A width or height of zero or less means the on-screen size of plotToCopy; for
            // example, (800, 0) copies at 800 wide and the current actual height.
            double w = width <= 0 ? plotToCopy.ActualWidth : width;
            double h = height <= 0 ? plotToCopy.ActualHeight : height;
            try
            {
                ChartUtilities.CopyChartToClipboard(plotToCopy, xyLineChart, w, h);
            }
            catch (Exception ex)
            {
                WindowManager.ReportMessage(string.Format("Error occured during copy the diagram data to the clipboard:\n {0}", ex.Message),
                    "Error in copy to clipboard", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            xyLineChart.SubNotes = subNotes;
        }
        public Bitmap TakeScreenShot(int width, int height)
        {
            // Unlike CopyToClipboard, the sizes are passed on unchanged and the sub notes are not
            // removed before the image is taken.
            return ChartUtilities.CopyFrameworkElementToBitmap(plotToCopy, width, height);
        }
        #endregion

        #region Private methods
        private void diagramPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // A null or empty property name is treated as a change to everything and triggers a
            // full Refresh.
            if (string.IsNullOrEmpty(args.PropertyName))
            {
                Refresh();
                return;
            }
            // Only the part before the first dot selects the handler. A nested name such as
            // "DiagramSeries.Color" is therefore handled like "DiagramSeries" and rebuilds the
            // lines. Names not listed fall to the default case and are ignored.
            string[] parts = args.PropertyName.Split('.');
            string propertyName = parts[0];
            switch (propertyName)
            {
                case nameof(Diagram.Title):
                    changeTitle();
                    break;
                case nameof(Diagram.HorizontalAxisLabel):
                    changeHorizontalAxisLabel();
                    break;
                case nameof(Diagram.VerticalAxisLabel):
                    changeVerticalAxisLabel();
                    break;
                case nameof(Diagram.SwitchYValuesOrientation):
                    changeYValuesOrientation();
                    break;
                case nameof(Diagram.SwitchVerticalAxisOrientation):
                    switchVerticalAxisOrientation();
                    break;
                case nameof(Diagram.SwitchHorizontalAxisOrientation):
                    switchHorizontalAxisOrientation();
                    break;
                case nameof(Diagram.DrawBorder):
                    changeDrawBorder();
                    break;
                case nameof(Diagram.XUnitDistance):
                    changeXManualUnitDistance();
                    break;
                case nameof(Diagram.YUnitDistance):
                    changeYManualUnitDistance();
                    break;
                case nameof(Diagram.UseXAutoUnitDistance):
                    changeUseXAutoUnitDistance();
                    break;
                case nameof(Diagram.UseYAutoUnitDistance):
                    changeUseYAutoUnitDistance();
                    break;
                case nameof(Diagram.XMinValue):
                    changeXMinValue();
                    break;
                case nameof(Diagram.YMinValue):
                    changeYMinValue();
                    break;
                case nameof(Diagram.XMaxValue):
                    changeXMaxValue();
                    break;
                case nameof(Diagram.YMaxValue):
                    changeYMaxValue();
                    break;
                case nameof(Diagram.UseXAutoMinValue):
                    changeUseXAutoMinValue();
                    break;
                case nameof(Diagram.UseYAutoMinValue):
                    changeUseYAutoMinValue();
                    break;
                case nameof(Diagram.UseXAutoMaxValue):
                    changeUseXAutoMaxValue();
                    break;
                case nameof(Diagram.UseYAutoMaxValue):
                    changeUseYAutoMaxValue();
                    break;
                // These properties change what is plotted rather than how. The lines are rebuilt,
                // and then the chart's automatic distances and limits, which depend on the new
                // points, are copied back into the model.
                case nameof(Diagram.HorizontalAxisValue):
                case nameof(Diagram.HorizontalAxisValueMultiplier):
                case nameof(Diagram.ShowLegend):
                case nameof(Diagram.LineThickness):
                case nameof(Diagram.DiagramSeries):
                case nameof(Diagram.DiagramComplexSeries):
                case "VerticalAxisValues":
                case nameof(Diagram.AddZeroPoint):
                case "HorizontalAxisGridLineSpaceMultiplier":
                    UpdateLines();
                    UpdateUnitDistances();
                    UpdateMinMaxValue();
                    break;
                case nameof(Diagram.FontSize):
                    changeFontSize();
                    break;
                case nameof(Diagram.FontWeight):
                    changeFontWeight();
                    break;
                case nameof(Diagram.GridLineThickness):
                    changeGridLineThickness();
                    break;
                case nameof(Diagram.PointSize):
                    changePointSize();
                    break;
                case nameof(Diagram.HighlightedPoint):
                    changeHighlightedPoint();
                    break;
                default:
                    break;
            }
        }
        private void switchVerticalAxisOrientation()
        {
            // Unlike the other setting copies here, flipping an axis is followed by an explicit
            // redraw of the plotted lines.
            xyLineChart.FlipYAxis = diagram.SwitchVerticalAxisOrientation;
            xyLineChart.RedrawPlotLines();
        }

        private void switchHorizontalAxisOrientation()
        {
            xyLineChart.FlipXAxis = diagram.SwitchHorizontalAxisOrientation;
            xyLineChart.RedrawPlotLines();
        }

        private void changeTitle()
        {
            // The title and the axis labels are cut to 50 characters by HelperFunctions.TrimText
            // before they reach the chart, while the model keeps the full text.
            xyLineChart.Title = HelperFunctions.TrimText(diagram.Title, 50);
            if (TitleChanged != null)
                TitleChanged(this, EventArgs.Empty);
        }

        private void changeVerticalAxisLabel()
        {
            xyLineChart.YAxisLabel = HelperFunctions.TrimText(diagram.VerticalAxisLabel, 50);
        }

        private void changeHorizontalAxisLabel()
        {
            xyLineChart.XAxisLabel = HelperFunctions.TrimText(diagram.HorizontalAxisLabel, 50);
        }

        private void changeFontSize()
        {
            xyLineChart.FontSize = diagram.FontSize;
        }

        private void changeFontWeight()
        {
            // Only Normal and Bold are mapped; any other value leaves the chart's current font
            // weight unchanged.
            switch (diagram.FontWeight)
            {
                case DiagramFontWeights.Normal:
                    xyLineChart.FontWeight = System.Windows.FontWeights.Normal;
                    break;
                case DiagramFontWeights.Bold:
                    xyLineChart.FontWeight = System.Windows.FontWeights.Bold;
                    break;
            }
        }

        private void changeYValuesOrientation()
        {
            xyLineChart.SwitchYValuesOrientation = diagram.SwitchYValuesOrientation;
        }

        private void changeDrawBorder()
        {
            xyLineChart.DrawBorder = diagram.DrawBorder;
        }

        private void changeXManualUnitDistance()
        {
            xyLineChart.XManualUnitDistance = diagram.XUnitDistance;
        }

        private void changeYManualUnitDistance()
        {
            xyLineChart.YManualUnitDistance = diagram.YUnitDistance;
        }

        private void changeGridLineThickness()
        {
            xyLineChart.GridLineThickness = diagram.GridLineThickness;
        }
        private void changeUseXAutoUnitDistance()
        {
            xyLineChart.UseXAutoUnitDistance = diagram.UseXAutoUnitDistance;
        }
        private void changeUseYAutoUnitDistance()
        {
            xyLineChart.UseYAutoUnitDistance = diagram.UseYAutoUnitDistance;
        }
        private void changeUseXAutoMinValue()
        {
            xyLineChart.UseXAutoMinValue = diagram.UseXAutoMinValue;
        }
        private void changeUseXAutoMaxValue()
        {
            xyLineChart.UseXAutoMaxValue = diagram.UseXAutoMaxValue;
        }
        private void changeUseYAutoMinValue()
        {
            xyLineChart.UseYAutoMinValue = diagram.UseYAutoMinValue;
        }
        private void changeUseYAutoMaxValue()
        {
            xyLineChart.UseYAutoMaxValue = diagram.UseYAutoMaxValue;
        }
        private void changeXMinValue()
        {
            xyLineChart.XManualMinValue = diagram.XMinValue;
        }
        private void changeYMinValue()
        {
            xyLineChart.YManualMinValue = diagram.YMinValue;
        }

        private void changeXMaxValue()
        {
            xyLineChart.XManualMaxValue = diagram.XMaxValue;
        }
        private void changeYMaxValue()
        {
            xyLineChart.YManualMaxValue = diagram.YMaxValue;
        }
        private void changePointSize()
        {
            xyLineChart.PointSize = diagram.PointSize;
        }
        private void changeHighlightedPoint()
        {
            xyLineChart.HighlightedPoint = diagram.HighlightedPoint;
        }
        private void changeDrawBorderArroundWindow()
        {
            xyLineChart.DrawBorderArroundWindow = drawBorderArroundWindow;
        }

        /// <summary>
        /// Copies every model setting to the chart. The mode flags are set before the manual
        /// distances and limits. The lines are rebuilt before UpdateUnitDistances and
        /// UpdateMinMaxValue read back what the chart computed from them.
        /// </summary>
        public void Refresh()
        {
            UpdateDiagramData();
            changeTitle();
            changeFontSize();
            changeFontWeight();
            changePointSize();
            changeGridLineThickness();
            changeDrawBorder();
            changeYValuesOrientation();
            changeUseXAutoUnitDistance();
            changeUseYAutoUnitDistance();
            changeXManualUnitDistance();
            changeYManualUnitDistance();
            changeUseXAutoMinValue();
            changeUseYAutoMinValue();
            changeUseXAutoMaxValue();
            changeUseYAutoMaxValue();
            changeXMinValue();
            changeYMinValue();
            changeXMaxValue();
            changeYMaxValue();
            changeHorizontalAxisLabel();
            changeVerticalAxisLabel();
            switchVerticalAxisOrientation();
            switchHorizontalAxisOrientation();
            UpdateLines();
            UpdateUnitDistances();
            UpdateMinMaxValue();
        }

        public void UpdateDiagramData()
        {
            // Re-fetches the horizontal axis component and each series' component by monitor name
            // and component index, so the diagram refers to the components GetMonitorComponent
            // currently returns.
            var autoLabel = diagram.AutoHorizontalAxisLabel;

            var newComponent = Diagram.GetMonitorComponent(diagram.MonitorName, diagram.ComponentIndex);
            // The auto-label flag is switched off only for this assignment and then restored to
            // its previous value, so the new component is set without the flag in effect.
            diagram.AutoHorizontalAxisLabel = false;
            diagram.HorizontalAxisValue = newComponent;
            diagram.AutoHorizontalAxisLabel = autoLabel;

            foreach (var s in diagram.DiagramSeries)
            {
                // Same pattern for each series: AutoUpdateLabels is off while Data is replaced and
                // then returns to its previous value.
                var autoTitle = s.AutoUpdateLabels;
                newComponent = Diagram.GetMonitorComponent(s.MonitorName, s.ComponentIndex);
                s.AutoUpdateLabels = false;
                s.Data = newComponent;
                s.AutoUpdateLabels = autoTitle;
            }

            // Complex series recompute their values through UpdateValues; the error text it
            // reports is not used here.
            string error = null;
            foreach (var cs in diagram.DiagramComplexSeries)
            {
                cs.UpdateValues(out error);
            }
        }

        private ChartPrimitive setupChartLine(string title, System.Windows.Media.Color color)
        {
            // Labels are cut to 40 characters. Legend visibility and line thickness come from the
            // diagram, so every line built in one pass shares them.
            return new ChartPrimitive()
            {
                Label = HelperFunctions.TrimText(title, 40),
                Filled = false,
                Dashed = false,
                ShowInLegend = diagram.ShowLegend,
                LineThickness = diagram.LineThickness,
                Color = color,
            };
        }

        private void addValuesToChartLine(ChartPrimitive line, System.Collections.Generic.List<double> horizontalValues,
            System.Collections.Generic.List<double> verticalValues, System.Collections.Generic.List<double> stepValues, double multiplier)
        {
            // Points are paired by index up to the shorter list. Example: 3 horizontal and 2
            // vertical values give 2 points, (h0 * HorizontalAxisValueMultiplier, v0 * multiplier)
            // and (h1 * HorizontalAxisValueMultiplier, v1 * multiplier).
            int valuesCount = Math.Min(horizontalValues.Count, verticalValues.Count);
            if (diagram.AddZeroPoint)
            {
                // With AddZeroPoint, an origin point with step 0 is prepended when there are no
                // pairs or the first raw pair is not (0, 0). The test uses values before
                // multiplying, so a first pair of (0, 0) is not added twice.
                if (valuesCount <= 0 || horizontalValues[0] != 0.0 || verticalValues[0] != 0.0 )
                {
                    line.AddPoint(0.0, 0.0);
                    line.AddStep(0.0);
                }
            }
            for (int i = 0; i < valuesCount; i++)
            {
                line.AddPoint(horizontalValues[i] * diagram.HorizontalAxisValueMultiplier, verticalValues[i] * multiplier);
                // A step value is attached only while step values remain; points past the end of
                // stepValues get none.
                if (i < stepValues.Count)
                    line.AddStep(stepValues[i]);
            }
        }

        public void UpdateLines()
        {
            // The finally block redraws even after the early returns. That way the cleared
            // primitives show as an empty chart when there is no diagram or the horizontal axis
            // data is missing.
            try
            {
                if (xyLineChart == null)
                    return;

                xyLineChart.Primitives.Clear();

                if (diagram == null)
                    return;

                var horizontalValue = diagram.HorizontalAxisValue;
                // Without a horizontal axis component that exists in the current analysis there is
                // nothing to pair against, so the chart stays empty.
                if (!isMonitorComponentPresentInCurrentStep(horizontalValue))
                    return;
                
                foreach (var series in diagram.DiagramSeries)
                {
                    var verticalValue = series.Data;
                    if (isMonitorComponentPresentInCurrentStep(verticalValue) && series.Show)
                    {
                        var line = setupChartLine(series.Title, series.Color);
                        // Per-step values are used only when the diagram monitors each step and
                        // the component itself is monitored each iteration. The choice is made
                        // separately for the vertical and the horizontal data.
                        bool useDataStepPerStepValues = Diagram.MonitorType == TrackingOptions.EachStep && verticalValue.MonitorEachIteration;
                        bool useAxisStepPerStepValues = Diagram.MonitorType == TrackingOptions.EachStep && horizontalValue.MonitorEachIteration;

                        var verticalValues = useDataStepPerStepValues ? verticalValue.GetValuesPerStep() : verticalValue.GetValues();
                        var horizontalValues = useAxisStepPerStepValues ? horizontalValue.GetValuesPerStep() : horizontalValue.GetValues();
                        System.Collections.Generic.List<double> stepValues;

                        // Step values come from the monitor of the shorter list, or of the
                        // horizontal axis when the lengths are equal, matching the number of
                        // points addValuesToChartLine produces. Example: 10 horizontal and 6
                        // vertical values take the series monitor's steps.
                        if(horizontalValues.Count > verticalValues.Count)
                            stepValues = useDataStepPerStepValues ? verticalValue.ParentMonitor.StepsPerStep : verticalValue.ParentMonitor.Steps;
                        else
                            stepValues = useAxisStepPerStepValues ? horizontalValue.ParentMonitor.StepsPerStep : horizontalValue.ParentMonitor.Steps;

                        addValuesToChartLine(line, horizontalValues, verticalValues, stepValues, series.Multiplier);
                        xyLineChart.Primitives.Add(line);
                    }
                }
                
                foreach (var series in diagram.DiagramComplexSeries)
                {
                    if (!series.Show)
                        continue;

                    if (series.IncludedSeries == null)
                        continue;

                    // A complex series is drawn when at least one of its included series is
                    // present in the current analysis.
                    if (series.IncludedSeries.All(s => !isMonitorComponentPresentInCurrentStep(s.Data)))
                        continue;
                    
                    var line = setupChartLine(series.Title, series.Color);
                    // Per-step vertical values are chosen when any included series is monitored
                    // each iteration; a series whose matching value list is null is skipped.
                    bool useDataStepPerStepValues = Diagram.MonitorType == TrackingOptions.EachStep && series.IncludedSeries.Any(s => s.Data != null && s.Data.MonitorEachIteration);
                    bool useAxisStepPerStepValues = Diagram.MonitorType == TrackingOptions.EachStep && horizontalValue.MonitorEachIteration;

                    if (useDataStepPerStepValues && series.ValuesPerSteps == null)
                        continue;

                    if (!useDataStepPerStepValues && series.Values == null)
                        continue;

                    var verticalValues = useDataStepPerStepValues ? series.ValuesPerSteps.ToList() : series.Values.ToList();
                    var horizontalValues = useAxisStepPerStepValues ? horizontalValue.GetValuesPerStep() : horizontalValue.GetValues();

                    System.Collections.Generic.List<double> stepValues;
                    // When the horizontal list is longer, step values come from the monitor of the
                    // first included series.
                    if (horizontalValues.Count > verticalValues.Count)
                        stepValues = useDataStepPerStepValues ? series.IncludedSeries.ElementAt(0).Data.ParentMonitor.StepsPerStep : series.IncludedSeries.ElementAt(0).Data.ParentMonitor.Steps;
                    else
                        stepValues = useAxisStepPerStepValues ? horizontalValue.ParentMonitor.StepsPerStep : horizontalValue.ParentMonitor.Steps;

                    // Complex series values are plotted without a vertical multiplier.
                    addValuesToChartLine(line, horizontalValues, verticalValues, stepValues, 1.0);
                    xyLineChart.Primitives.Add(line);
                }
            }
            finally
            {
                xyLineChart.RedrawPlotLines();
            }
        }
        private bool isMonitorComponentPresentInCurrentStep(OutputMonitorComponent component)
        {
            // A component counts as present when Analysis.Current has a monitor under its parent
            // monitor's name and its index lies inside that monitor's component list. Example:
            // with 3 components, indexes 0 to 2 pass while 3 and -1 fail.
            if (Analysis.Current == null || component == null)
                return false;

            if (component.ParentMonitor != null && Analysis.Current.Monitors.ContainsKey(component.ParentMonitor.Name))
            {
                var components = Analysis.Current.Monitors[component.ParentMonitor.Name].Components;
                return (component.Index >= 0 && components.Count() > 0 && components.Count() > component.Index);
            }
            return false;
        }
        #endregion
    }
}
