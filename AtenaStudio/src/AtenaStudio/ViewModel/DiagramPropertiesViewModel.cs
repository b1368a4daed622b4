using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using RennoVex;

using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.ViewModel
{
    public class DiagramPropertiesViewModel : DialogViewModel, System.ComponentModel.IDataErrorInfo
	{
		#region Private attributes
        Diagram diagram;
        Diagram backupDiagram;
        RelayCommand addSeriesCommand;
        RelayCommand removeSeriesCommand;
        RelayCommand addNewSeriesOKCommand;
        RelayCommand addNewSeriesCancelCommand;
        RelayCommand addComplexSeriesCommand;
        RelayCommand removeComplexSeriesCommand;
        RelayCommand addNewComplexSeriesOKCommand;
        RelayCommand addNewComplexSeriesCancelCommand;
		RelayCommand invertSelectedDiagramSeriesCommand;
		RelayCommand invertSelectedDiagramComplexSeriesCommand;
        RelayCommand setAutoHorizontalAxisLabelCommand;
        RelayCommand setAutoVerticalAxisLabelCommand;
        int selectedDiagramSeriesIndex;
        int selectedDiagramComplexSeriesIndex;
        Visibility addNewSeriesBoxVisibility;
		Visibility addNewComplexSeriesBoxVisibility;
        OutputMonitor newSeriesAxisMonitor;
        OutputMonitorComponent newSeriesAxisMonitorComponent;
        bool isNewSeriesOKFocused;
		bool isNewComplexSeriesOKFocused;
		string newExpression;
		OutputMonitor horizontalAxisMonitor;
        Visibility horizontalAxisMonitorComponentVisibility;
		Visibility newSeriesAxisMonitorComponentVisibility;
        const string headerFlag = "__|__";
        const string separatorFlag = "__|__|__";
		string expressionError;
		readonly System.ComponentModel.PropertyChangedEventHandler diagramPropertyChangedHandler;
		#endregion

		#region Private methods
		private static bool isTimeMonitor(OutputMonitor monitor)
		{
			return monitor is not null &&
				(monitor == Analysis.Current.TimeMonitorSteps ||
				monitor == Analysis.Current.TimeMonitorIterations ||
				monitor == Analysis.Current.TimeMonitorSeconds ||
				monitor == Analysis.Current.TimeMonitorIterationsInSteps);
		}

		private static OutputMonitor getTimeMonitor(TrackingOptions monitorType)
		{
			if (monitorType == TrackingOptions.EachStep)
				return Analysis.Current.TimeMonitorSteps;
			else if (monitorType == TrackingOptions.EachIteration)
				return Analysis.Current.TimeMonitorIterations;
			return null;
		}
		#endregion

		public DiagramPropertiesViewModel(Diagram diagram)
		{
			this.diagram = diagram;
            selectedDiagramSeriesIndex = -1;
            selectedDiagramComplexSeriesIndex = -1;
			expressionError = null;

            addSeriesCommand = new RelayCommand(addSeriesExecute, addSeriesCanExecute);
            removeSeriesCommand = new RelayCommand(removeSeriesExecute, removeSeriesCanExecute);
			addNewSeriesOKCommand = new RelayCommand(addNewSeriesOKExecute);
			addNewSeriesCancelCommand = new RelayCommand(addNewSeriesCancelExecute);

            addComplexSeriesCommand = new RelayCommand(addComplexSeriesExecute, addComplexSeriesCanExecute);
            removeComplexSeriesCommand = new RelayCommand(removeComplexSeriesExecute, removeComplexSeriesCanExecute);
			addNewComplexSeriesOKCommand = new RelayCommand(addNewComplexSeriesOKExecute, addNewComplexSeriesOKCanExecute);
			addNewComplexSeriesCancelCommand = new RelayCommand(addNewComplexSeriesCancelExecute);

			invertSelectedDiagramSeriesCommand = new RelayCommand(invertSelectedDiagramSeriesExecute);
			invertSelectedDiagramComplexSeriesCommand = new RelayCommand(invertSelectedDiagramComplexSeriesExecute);

            setAutoHorizontalAxisLabelCommand = new RelayCommand(setAutoHorizontalAxisLabelExecute, setAutoHorizontalAxisLabelCanExecute);
            setAutoVerticalAxisLabelCommand = new RelayCommand(setAutoVerticalAxisLabelExecute, setAutoVerticalAxisLabelCanExecute);

            AvailableValues = new ObservableCollection<RennoVex.OutputMonitorComponent>();
            AvailableMonitors = new ObservableCollection<RennoVex.OutputMonitor>();
            AvailableMonitorComponents = new ObservableCollection<RennoVex.OutputMonitorComponent>();
			AvailableMonitorComponentsForNewSeries = new ObservableCollection<RennoVex.OutputMonitorComponent>();

            // The monitor types come from the enum. Only PerIteration and PerSteps fill the
            // monitor lists in updateAvailableValues; any other type leaves them empty.
            AvailableMonitorTypes = HelperFunctions.GetValuesOfEnum<TrackingOptions>(default(TrackingOptions));
			// This must run before the x-axis is set below, because setting HorizontalAxisMonitor
			// reads the available lists indirectly and resets the component.
			updateAvailableValues();

			HorizontalAxisMonitorComponentVisibility = Visibility.Collapsed;
			AddNewSeriesBoxVisibility = Visibility.Collapsed;
			AddNewComplexSeriesBoxVisibility = Visibility.Collapsed;

			// The component is read before the monitor is set, because the monitor setter resets
			// HorizontalAxisValue to the monitor's first component. It is then set back
			// afterwards.
			var currComponent = diagram.HorizontalAxisValue;
			HorizontalAxisMonitor = diagram.HorizontalAxisValue?.ParentMonitor;
			HorizontalAxisMonitorComponent = currComponent;

			// The diagram's current value is added to each preset list, then sorted and
			// deduplicated, so a nonstandard saved value can still be selected. For example, 17
			// gives …16, 17, 18…, while 12 is not listed twice.
			AvailableFontSizes = new double[] { 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, diagram.FontSize }.OrderBy(x => x).Distinct().ToArray();
			AvailableFontWeights = HelperFunctions.GetValuesOfEnum<DiagramFontWeights>();
			AvailableLineThicknessValues = new double[] { 0.5, 1, 1.5, 2, 3, 4, 6, 8, 10, 15, 20, diagram.LineThickness }.OrderBy(x => x).Distinct().ToArray();
            AvailableGridLineThicknessValues = new double[] { 0.5, 1, 1.5, 2, 2.5, 3, 4, 6, 8, 10, diagram.GridLineThickness }.OrderBy(x => x).Distinct().ToArray();
			AvailablePointSizeValues = new double[] { 0, 1, 1.5, 2, 3, 4, 5, 7, 10, 12, diagram.PointSize }.OrderBy(x => x).Distinct().ToArray();

            // The snapshot is taken after the x-axis is restored and before change forwarding
            // begins, so Cancel returns to the state at open.
            SaveState();
			// Every diagram property change is passed on under the same name, which works only
			// because the wrapper properties share the diagram's names. The handler is kept in a
			// field so Dispose can detach exactly this delegate.
			diagramPropertyChangedHandler = (s, e) => OnPropertyChanged(e.PropertyName);
			this.diagram.PropertyChanged += diagramPropertyChangedHandler;
			updateUnitDistances();
			updateMinMaxValue();
		}

		#region Public Properties
		/// <summary>
		/// Gets the diagram which contains the settings to be set.
		/// </summary>
		public Diagram Diagram { get { return diagram; } }
		// title
		public string Title 
		{
			get { return Diagram.Title; }
			set 
			{
				if (Diagram.Title != value)
				{
					Diagram.Title = value;
					OnPropertyChanged("Title");
				}
			}
		}

		// error
		public string ExpressionError
		{
			get { return expressionError; }
			set
			{
				if (expressionError != value)
				{
					expressionError = value;
					OnPropertyChanged("ExpressionError");
					OnPropertyChanged("ExpressionErrorVisibility");
				}
			}
		}

		public Visibility ExpressionErrorVisibility
		{
			get
			{
				if (string.IsNullOrWhiteSpace(expressionError))
					return Visibility.Collapsed;
				else 
					return Visibility.Visible;
			}
		}

		// Monitor type
		/// <summary>
		/// Gets an array with all available monitor types.
		/// </summary>
		public TrackingOptions[] AvailableMonitorTypes { get; private set; }

		// SelectedMonitorType
		/// <summary>
		/// Gets or sets the selected monitor type where the used monitors are taken from.
		/// </summary>
		public TrackingOptions SelectedMonitorType
		{
			get { return Diagram.MonitorType; }
			set
			{
				if (Diagram.MonitorType != value)
				{
					Diagram.MonitorType = value;
					// Marks whether any non-time series comes from a per-iteration monitor. Only
					// then is an attempt made to keep the series across the type switch; otherwise
					// everything is reset.
					var showsIteratedMonitor = DiagramSeries.Any((serie) => serie.Data is not null && serie.Data.MonitorEachIteration && !isTimeMonitor(serie.Data.ParentMonitor));

                    // Series are kept only when the x-axis itself is per-iteration or a time
                    // monitor and at least one per-iteration series exists. Any other mix cannot
                    // be plotted under the new monitor type.
                    if ((HorizontalAxisMonitor is not null && (HorizontalAxisMonitor.MonitorEachIteration || isTimeMonitor(HorizontalAxisMonitor)))
                        && showsIteratedMonitor)
					{
						OutputMonitor currHorAxisMonitor;
						OutputMonitorComponent currHorAxisMonitorComponent;
						// A time monitor on the x-axis is swapped for the time monitor of the
						// newly chosen type, for example steps to iterations. It ends up null when
						// the type is neither PerSteps nor PerIteration.
						if (isTimeMonitor(HorizontalAxisMonitor))
						{
							currHorAxisMonitor = getTimeMonitor(SelectedMonitorType);
							currHorAxisMonitorComponent = currHorAxisMonitor?.Components.FirstOrDefault();
						}
						else
						{
							currHorAxisMonitor = HorizontalAxisMonitor;
							currHorAxisMonitorComponent = HorizontalAxisMonitorComponent;
						}
						// search all shown monitors in diagram
						var series = DiagramSeries.Where((serie) => serie.Data is not null && serie.Data.MonitorEachIteration && !isTimeMonitor(serie.Data.ParentMonitor)).ToArray();
						var oldValues = series.Select((serie) => serie.Data).ToArray();
						var oldColors = series.Select((serie) => serie.Color).ToArray();
						// clear rest of monitors in diagram
						DiagramSeries.Clear();
						DiagramComplexSeries.Clear();
						// The available lists must be rebuilt for the new type before the x-axis
						// is set, because setting the monitor refills the component list and
						// resets the component to the first entry, so the component is set again
						// right after.
						updateAvailableValues();
						HorizontalAxisMonitor = currHorAxisMonitor;
						HorizontalAxisMonitorComponent = currHorAxisMonitorComponent;
						// addNewDiagramSeries renumbers the labels starting from 1, so only data
						// goes through it. The other settings are copied back by position in the
						// next loop, which depends on DiagramSeries holding exactly the re-added
						// series in the same order.
						foreach (var oldValue in oldValues)
						{
							addNewDiagramSeries(oldValue);
						}
						int index = 0;
						foreach (var diagramSeries in DiagramSeries)
						{
							diagramSeries.Color = oldColors[index];
							diagramSeries.Show = series[index].Show;
							diagramSeries.AutoUpdateLabels = series[index].AutoUpdateLabels;
							diagramSeries.Multiplier = series[index].Multiplier;
							++index;
						}
					}
					else
					{
						updateAvailableValues();
						// With no series kept, the x-axis selection and label are cleared so the
						// diagram does not refer to a monitor of the old type.
						Diagram.MonitorName = null;
						Diagram.ComponentIndex = 0;
						Diagram.HorizontalAxisLabel = string.Empty;
						DiagramSeries.Clear();
						DiagramComplexSeries.Clear();
					}
					// Recomputing distances and limits comes after the series change, so that the
					// raised notifications show the view's values for the new content.
					updateUnitDistances();
					updateMinMaxValue();
					OnPropertyChanged("SelectedMonitorType");
				}
			}
		}

		// LineThickness
		/// <summary>
		/// Gets or sets the thickness of all series.
		/// </summary>
		public double LineThickness
		{
			get { return Diagram.LineThickness; }
			set
			{
				if (Diagram.LineThickness != value)
				{
					Diagram.LineThickness = value;
					OnPropertyChanged("LineThickness");
				}
			}
		}

        // GridLineThickness
        /// <summary>
        /// Gets or sets the thickness of all grid lines.
        /// </summary>
        public double GridLineThickness
        {
            get { return Diagram.GridLineThickness; }
            set
            {
                if (Diagram.GridLineThickness != value)
                {
                    Diagram.GridLineThickness = value;
                    OnPropertyChanged("GridLineThickness");
                }
            }
        }

		// FontSize
		/// <summary>
		/// Gets or sets the font size of all labels.
		/// </summary>
		public double FontSize
		{
			get { return Diagram.FontSize; }
			set
			{
				if (Diagram.FontSize != value)
				{
					Diagram.FontSize = value;
					OnPropertyChanged("FontSize");
				}
			}
		}

		// FontWeight
		/// <summary>
		/// Gets or sets the font weight of all labels.
		/// </summary>
		public DiagramFontWeights FontWeight
		{
			get { return Diagram.FontWeight; }
			set
			{
				if (Diagram.FontWeight != value)
				{
					Diagram.FontWeight = value;
					OnPropertyChanged("FontWeight");
				}
			}
		}

		// PointSize
		/// <summary>
		/// Gets or sets the size of all points which are drawn at the figure.
		/// </summary>
		public double PointSize
		{
			get { return Diagram.PointSize; }
			set
			{
				if (Diagram.PointSize != value)
				{
					Diagram.PointSize = value;
					OnPropertyChanged("PointSize");
				}
			}
		}

		// ShowLegend
		/// <summary>
		/// Gets or sets a value indicating whether the figure shows
		/// a legend in which all series are labled.
		/// </summary>
		public bool ShowLegend
		{
			get { return Diagram.ShowLegend; }
			set
			{
				if (Diagram.ShowLegend != value)
				{
					Diagram.ShowLegend = value;
					OnPropertyChanged("ShowLegend");
				}
			}
		}

        // AddZeroPoint
        /// <summary>
        /// Gets or sets whether the point (0,0) is always included at the diagram.
        /// </summary>
        public bool AddZeroPoint
        {
            get { return Diagram.AddZeroPoint; }
            set
            {
                if (Diagram.AddZeroPoint != value)
                {
                    Diagram.AddZeroPoint = value;
                    OnPropertyChanged("AddZeroPoint");
                }
            }
        }

		// HorizontalAxisValueMultiplier
		/// <summary>
		/// Gets or sets a factor with which the time-series values are multiplied before drawn.
		/// </summary>
		public double HorizontalAxisValueMultiplier
		{
			get { return Diagram.HorizontalAxisValueMultiplier; }
			set
			{
				if (Diagram.HorizontalAxisValueMultiplier != value)
				{
					Diagram.HorizontalAxisValueMultiplier = value;
					OnPropertyChanged("HorizontalAxisValueMultiplier");
				}
			}
		}

		// UseXAutoUnitDistance
		/// <summary>
		/// Gets or sets a value indicating whether the distance between points in horizontal axis of the diagram is calculated automatically.
		/// </summary>
		public bool UseXAutoUnitDistance
		{
			get { return Diagram.UseXAutoUnitDistance; }
			set
			{
				if (Diagram.UseXAutoUnitDistance != value)
				{
					Diagram.UseXAutoUnitDistance = value;
					OnPropertyChanged("XUnitDistance");
					OnPropertyChanged("UseXAutoUnitDistance");
				}
			}
		}

		// UseYAutoUnitDistance
		/// <summary>
		/// Gets or sets a value indicating whether the distance between points in vertical axis of the diagram is calculated automatically.
		/// </summary>
		public bool UseYAutoUnitDistance
		{
			get { return Diagram.UseYAutoUnitDistance; }
			set
			{
				if (Diagram.UseYAutoUnitDistance != value)
				{
					Diagram.UseYAutoUnitDistance = value;
					OnPropertyChanged("YUnitDistance");
					OnPropertyChanged("UseYAutoUnitDistance");
				}
			}
		}

        // XUnitDistance
        /// <summary>
        /// Gets or sets the distance between points in horizontal axis of the diagram.
        /// </summary>
        public double XUnitDistance
		{
			get { return Diagram.XUnitDistance; }
			set
			{
				// Values of zero or less are ignored without any message, so the property keeps
				// its previous value.
				if (Diagram.XUnitDistance != value && value > 0)
				{
					Diagram.XUnitDistance = value;
					OnPropertyChanged("XUnitDistance");
				}
			}
		}

		// YUnitDistance
		/// <summary>
		/// Gets or sets the distance between points in vertical axis of the diagram.
		/// </summary>
		public double YUnitDistance
		{
			get { return Diagram.YUnitDistance; }
			set
			{
				if (Diagram.YUnitDistance != value && value > 0)
				{
					Diagram.YUnitDistance = value;
					OnPropertyChanged("YUnitDistance");
				}
			}
		}

        // UseXAutoMinValue
        /// <summary>
        /// Gets or sets a value indicating whether the minimum value of horizontal axis of the diagram is calculated automatically.
        /// </summary>
        public bool UseXAutoMinValue
        {
            get { return Diagram.UseXAutoMinValue; }
            set
            {
                if (Diagram.UseXAutoMinValue != value)
                {
                    Diagram.UseXAutoMinValue = value;
                    OnPropertyChanged("UseXAutoMinValue");
                }
            }
        }

        // UseYAutoMinValue
        /// <summary>
        /// Gets or sets a value indicating whether the minimum value of vertical axis of the diagram is calculated automatically.
        /// </summary>
        public bool UseYAutoMinValue
        {
            get { return Diagram.UseYAutoMinValue; }
            set
            {
                if (Diagram.UseYAutoMinValue != value)
                {
                    Diagram.UseYAutoMinValue = value;
                    OnPropertyChanged("UseYAutoMinValue");
                }
            }
        }

        // UseXAutoMaxValue
        /// <summary>
        /// Gets or sets a value indicating whether the maximum value of horizontal axis of the diagram is calculated automatically.
        /// </summary>
        public bool UseXAutoMaxValue
        {
            get { return Diagram.UseXAutoMaxValue; }
            set
            {
                if (Diagram.UseXAutoMaxValue != value)
                {
                    Diagram.UseXAutoMaxValue = value;
                    OnPropertyChanged("UseXAutoMaxValue");
                }
            }
        }

        // UseYAutoMaxValue
        /// <summary>
        /// Gets or sets a value indicating whether the maximum value of vertical axis of the diagram is calculated automatically.
        /// </summary>
        public bool UseYAutoMaxValue
        {
            get { return Diagram.UseYAutoMaxValue; }
            set
            {
                if (Diagram.UseYAutoMaxValue != value)
                {
                    Diagram.UseYAutoMaxValue = value;
                    OnPropertyChanged("UseYAutoMaxValue");
                }
            }
        }

        // XMinValue
        /// <summary>
        /// Gets or sets the minimum value of horizontal axis of the diagram.
        /// </summary>
        public double XMinValue
        {
            get { return Diagram.XMinValue; }
            set
            {
                if (Diagram.XMinValue != value)
                {
                    Diagram.XMinValue = value;
                    OnPropertyChanged("XMinValue");
                }
            }
        }

        // XMaxValue
        /// <summary>
        /// Gets or sets the maximum value of horizontal axis of the diagram.
        /// </summary>
        public double XMaxValue
        {
            get { return Diagram.XMaxValue; }
            set
            {
                if (Diagram.XMaxValue != value)
                {
                    Diagram.XMaxValue = value;
                    OnPropertyChanged("XMaxValue");
                }
            }
        }

        // YMinValue
        /// <summary>
        /// Gets or sets the minimum value of vertical axis of the diagram.
        /// </summary>
        public double YMinValue
        {
            get { return Diagram.YMinValue; }
            set
            {
                if (Diagram.YMinValue != value)
                {
                    Diagram.YMinValue = value;
                    OnPropertyChanged("YMinValue");
                }
            }
        }

        // YMaxValue
        /// <summary>
        /// Gets or sets the maximum value of vertical axis of the diagram.
        /// </summary>
        public double YMaxValue
        {
            get { return Diagram.YMaxValue; }
            set
            {
                if (Diagram.YMaxValue != value)
                {
                    Diagram.YMaxValue = value;
                    OnPropertyChanged("YMaxValue");
                }
            }
        }

        // AvailableFontSizes
		/// <summary>
		/// Gets an array with all available font sizes.
		/// </summary>
		public double[] AvailableFontSizes { get; private set; }

		// AvailableFontWeights
		/// <summary>
		/// Gets an array with all available font weights.
		/// </summary>
		public DiagramFontWeights[] AvailableFontWeights { get; private set; }

		// AvailableLineThicknessValues
		/// <summary>
		/// Gets an array with all available line thickness' values for series.
		/// </summary>
		public double[] AvailableLineThicknessValues { get; private set; }

        // AvailableGridLineThicknessValues
        /// <summary>
        /// Gets an array with all available line thickness' values for grid lines.
        /// </summary>
        public double[] AvailableGridLineThicknessValues { get; private set; }

		// AvailablePointSizeValues
		/// <summary>
		/// Gets an array with all available points' sizes.
		/// </summary>
		public double[] AvailablePointSizeValues { get; private set; }

		//Monitors
		/// <summary>
		/// Gets the observable collection of all monitor's components based on the current selected monitor type.
		/// </summary>
        public ObservableCollection<OutputMonitorComponent> AvailableValues
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the observable collection of all monitor's based on the current selected monitor type.
		/// </summary>
		public ObservableCollection<OutputMonitor> AvailableMonitors { get; private set; }

		/// <summary>
		/// Gets an observable collection with the components of the selected monitor for the series.
		/// </summary>
        public ObservableCollection<OutputMonitorComponent> AvailableMonitorComponents { get; private set; }

		/// <summary>
		/// Gets an observable collection with the components of the selected monitor for a new series.
		/// </summary>
		public ObservableCollection<OutputMonitorComponent> AvailableMonitorComponentsForNewSeries { get; private set; }

		// SelectedMonitor
		/// <summary>
		/// Gets or sets the monitor used by the x-axis of the figure.
		/// </summary>
		public OutputMonitor HorizontalAxisMonitor
		{
			get { return horizontalAxisMonitor; }
			set
			{
				if (horizontalAxisMonitor != value)
				{
					horizontalAxisMonitor = value;
					OnPropertyChanged("HorizontalAxisMonitor");
					// This is raised so the view checks again whether the auto-label command can
					// run, since that depends on the monitor being non-null.
					OnPropertyChanged("SetAutoHorizontalAxisLabelCommand");
					updateAvailableMonitorComponents();
				}
			}
		}

		// SelectedComponentIndex
		/// <summary>
		/// Gets or sets the component of monitor's timeseries which is shown at the DiagramView.
		/// </summary>
		public OutputMonitorComponent HorizontalAxisMonitorComponent
		{
			get { return Diagram.HorizontalAxisValue; }
			set
			{
				if (Diagram.HorizontalAxisValue != value)
				{
					Diagram.HorizontalAxisValue = value;
					OnPropertyChanged("HorizontalAxisMonitorComponent");
					// The label follows the component only when automatic labelling is off. A null
					// component clears it to an empty string.
					if (!Diagram.AutoHorizontalAxisLabel)
						HorizontalAxisLabel = value is not null ? value.Title : string.Empty;
				}
			}
		}

		// SelectedMonitorForNewSeries
		/// <summary>
		/// Gets or sets the monitor where the selected component of the figure is taken from.
		/// </summary>
		public OutputMonitor NewSeriesAxisMonitor
		{
			get { return newSeriesAxisMonitor; }
			set
			{
				if (newSeriesAxisMonitor != value)
				{
					newSeriesAxisMonitor = value;
					OnPropertyChanged("NewSeriesAxisMonitor");					
					updateAvailableMonitorComponentsForNewSeries();
				}
			}
		}

		// SelectedComponentIndexForNewSeries
		/// <summary>
		/// Gets or sets the component of monitor's timeseries which is shown at the DiagramView for the new series added by the user.
		/// </summary>
		public OutputMonitorComponent NewSeriesAxisMonitorComponent
		{
			get { return newSeriesAxisMonitorComponent; }
			set
			{
				if (newSeriesAxisMonitorComponent != value)
				{
					newSeriesAxisMonitorComponent = value;
					OnPropertyChanged("NewSeriesAxisMonitorComponent");
				}
			}
		}

		// IsNewSeriesOKFocused
		/// <summary>
		/// Gets or sets a value indicating whether the OK-button of the new series creation box has focus.
		/// </summary>
		public bool IsNewSeriesOKFocused
		{
			get { return isNewSeriesOKFocused; }
			set
			{
				if (isNewSeriesOKFocused != value)
				{
					isNewSeriesOKFocused = value;
					OnPropertyChanged("IsNewSeriesOKFocused");
				}
			}
		}

		// IsNewComplexSeriesOKFocused
		/// <summary>
		/// Gets or sets a value indicating whether the OK-button of the new complex series creation box has focus.
		/// </summary>
		public bool IsNewComplexSeriesOKFocused
		{
			get { return isNewComplexSeriesOKFocused; }
			set
			{
				if (isNewComplexSeriesOKFocused != value)
				{
					isNewComplexSeriesOKFocused = value;
					OnPropertyChanged("IsNewComplexSeriesOKFocused");
				}
			}
		}

		// HorizontalAxisLabel
        /// <summary>
        /// Gets or sets the label of horizontal axis.
        /// </summary>
        public string HorizontalAxisLabel
        {
            get { return Diagram.HorizontalAxisLabel; }
            set
            {
                if (Diagram.HorizontalAxisLabel != value)
                {
                    Diagram.HorizontalAxisLabel = value;
                    OnPropertyChanged("HorizontalAxisLabel");
                }
            }
        }

		// AutoHorizontalAxisLabel
		/// <summary>
		/// Gets or sets a value indicating whether the label of the horizontal axis is calculated automatically.
		/// </summary>
		public bool AutoHorizontalAxisLabel
		{
			get { return Diagram.AutoHorizontalAxisLabel; }
			set
			{
				if (Diagram.AutoHorizontalAxisLabel != value)
				{
					Diagram.AutoHorizontalAxisLabel = value;
					OnPropertyChanged("HorizontalAxisLabel");
					OnPropertyChanged("AutoHorizontalAxisLabel");
				}
			}
		}

		// SwitchHorizontalAxisOrientation
		/// <summary>
		/// Gets or sets a value indicating whether the horizontal axis of the figure is switched.
		/// </summary>
		public bool SwitchHorizontalAxisOrientation 
		{ 
			get { return Diagram.SwitchHorizontalAxisOrientation; }
			set
			{
				if (Diagram.SwitchHorizontalAxisOrientation != value)
				{
					Diagram.SwitchHorizontalAxisOrientation = value;
					OnPropertyChanged("SwitchHorizontalAxisOrientation");
				}
			}
		}

        // VerticalAxisLabel
        /// <summary>
        /// Gets or sets the label of vertical axis.
        /// </summary>
        public string VerticalAxisLabel
        {
            get { return Diagram.VerticalAxisLabel; }
            set
            {
                if (Diagram.VerticalAxisLabel != value)
                {
                    Diagram.VerticalAxisLabel = value;
                    OnPropertyChanged("VerticalAxisLabel");
                }
            }
        }

		// AutoVerticalLabel
		/// <summary>
		/// Gets or sets a value indicating whether the label of the vertical axis is calculated automatically.
		/// </summary>
		public bool AutoVerticalAxisLabel
		{
			get { return Diagram.AutoVerticalAxisLabel; }
			set
			{
				if (Diagram.AutoVerticalAxisLabel != value)
				{
					Diagram.AutoVerticalAxisLabel = value;
					OnPropertyChanged("VerticalAxisLabel");
					OnPropertyChanged("AutoVerticalAxisLabel");
				}
			}
		}

		// SwitchVerticalAxisOrientation
		/// <summary>
		/// Gets or sets a value indicating whether the vertical axis of the figure is switched.
		/// </summary>
		public bool SwitchVerticalAxisOrientation
		{
			get { return Diagram.SwitchVerticalAxisOrientation; }
			set
			{
				if (Diagram.SwitchVerticalAxisOrientation != value)
				{
					Diagram.SwitchVerticalAxisOrientation = value;
					OnPropertyChanged("SwitchVerticalAxisOrientation");
				}
			}
		}

        // SwitchYValuesOrientation
        /// <summary>
        /// Gets or sets a value indicating whether to show positive values at the right side of y axis or at the left.
        /// </summary>
        public bool SwitchYValuesOrientation
        {
			get { return !Diagram.SwitchYValuesOrientation; }
            set
            {
				// The shown value is the inverse of the stored flag. When the new value equals the
				// stored flag, the two disagree, so the inverse is stored.
				if (Diagram.SwitchYValuesOrientation == value)
				{
					Diagram.SwitchYValuesOrientation = !value;
					OnPropertyChanged("SwitchYValuesOrientation");
				}
            }
        }

		// DrawBorder
		/// <summary>
		/// Gets or sets a value indicating whether the figure has a border.
		/// </summary>
		public bool DrawBorder
		{
			get { return Diagram.DrawBorder; }
			set
			{
				if (Diagram.DrawBorder != value)
				{
					Diagram.DrawBorder = value;
					OnPropertyChanged("DrawBorder");
				}
			}
		}

		/// <summary>
		/// Gets the series which are drawn at the figure.
		/// </summary>
        public ObservableCollection<DiagramSeries> DiagramSeries
		{
			get { return Diagram.DiagramSeries; }
		}

		/// <summary>
        /// Gets the complex series which are drawn at the figure.
		/// </summary>
        public ObservableCollection<DiagramComplexSeries> DiagramComplexSeries
        {
			get { return Diagram.DiagramComplexSeries; }
		}

		#region Commands
		public System.Windows.Input.ICommand AddSeriesCommand
		{
			get { return addSeriesCommand; }
		}

		public System.Windows.Input.ICommand RemoveSeriesCommand
        {
			get { return removeSeriesCommand; }
		}

		public System.Windows.Input.ICommand AddComplexSeriesCommand
        {
			get { return addComplexSeriesCommand; }
		}

		public System.Windows.Input.ICommand RemoveComplexSeriesCommand
        {
			get { return removeComplexSeriesCommand; }
		}
		#endregion

		#region Series Selection
		/// <summary>
		/// Gets or sets the selected series index.
		/// </summary>
        public int SelectedDiagramSeriesIndex
        {
			get { return selectedDiagramSeriesIndex; }
			set
			{
				if (selectedDiagramSeriesIndex != value)
				{
					selectedDiagramSeriesIndex = value;
					OnPropertyChanged("SelectedDiagramSeriesIndex");
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected complex series index.
		/// </summary>
        public int SelectedDiagramComplexSeriesIndex
        {
			get { return selectedDiagramComplexSeriesIndex; }
			set
			{
				if (selectedDiagramComplexSeriesIndex != value)
				{
					selectedDiagramComplexSeriesIndex = value;
					OnPropertyChanged("SelectedDiagramComplexSeriesIndex");
				}
			}
		}
		#endregion

		#region Add New Series
		// NewExpression
		/// <summary>
		/// Gets or sets the expression of the new complex series added by the user.
		/// </summary>
		public string NewExpression
		{
			get { return newExpression; }
			set
			{
				if (newExpression != value)
				{
					newExpression = value;
					// Editing the expression clears the previous parse error, so the error only
					// belongs to the last attempt.
					ExpressionError = null;
					OnPropertyChanged("NewExpression");
				}
			}
		}

		/// <summary>
		/// Gets the command for confirm the current selected series and monitor as a new series.
		/// </summary>
		public RelayCommand AddNewSeriesOKCommand
		{
			get { return addNewSeriesOKCommand; }
		}

		/// <summary>
		/// Gets the command for cancel the creation of the new series.
		/// </summary>
		public RelayCommand AddNewSeriesCancelCommand
		{
			get { return addNewSeriesCancelCommand; }
		}

		/// <summary>
		/// Gets the command for confirm the the current typed expression as a new complex series.
		/// </summary>
		public RelayCommand AddNewComplexSeriesOKCommand
		{
			get { return addNewComplexSeriesOKCommand; }
		}

		/// <summary>
		/// Gets the command for cancel the creation of the new complex series.
		/// </summary>
		public RelayCommand AddNewComplexSeriesCancelCommand
		{
			get { return addNewComplexSeriesCancelCommand; }
		}

		/// <summary>
		/// Gets or sets the visibility of the box with the monitor's component to create a new series.
		/// </summary>
        public Visibility AddNewSeriesBoxVisibility
        {
            get { return addNewSeriesBoxVisibility; }
            set
            {
                if (addNewSeriesBoxVisibility != value)
                {
                    addNewSeriesBoxVisibility = value;
                    OnPropertyChanged("AddNewSeriesBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the box to create a new complex series.
        /// </summary>
        public Visibility AddNewComplexSeriesBoxVisibility
        {
            get { return addNewComplexSeriesBoxVisibility; }
            set
            {
                if (addNewComplexSeriesBoxVisibility != value)
                {
                    addNewComplexSeriesBoxVisibility = value;
                    OnPropertyChanged("AddNewComplexSeriesBoxVisibility");
                }
            }
        }
		#endregion

        /// <summary>
        /// Gets or sets the visibility of combobox for select the monitor's component for horizontal axis of the diagram.
        /// </summary>
        public Visibility HorizontalAxisMonitorComponentVisibility
        {
            get { return horizontalAxisMonitorComponentVisibility; }
            set
            {
                if (horizontalAxisMonitorComponentVisibility != value)
                {
                    horizontalAxisMonitorComponentVisibility = value;
                    OnPropertyChanged("HorizontalAxisMonitorComponentVisibility");
                }
            }
        }

		/// <summary>
		/// Gets or sets the visibility of combobox for select the monitor's component for the series of the diagram.
		/// </summary>
		public Visibility NewSeriesAxisMonitorComponentVisibility
		{
			get { return newSeriesAxisMonitorComponentVisibility; }
			set
			{
				if (newSeriesAxisMonitorComponentVisibility != value)
				{
					newSeriesAxisMonitorComponentVisibility = value;
					OnPropertyChanged("NewSeriesAxisMonitorComponentVisibility");
				}
			}
		}

		/// <summary>
		/// Get the command to invert the visibility of the currently selected series.
		/// </summary>
		public System.Windows.Input.ICommand InvertSelectedDiagramSeriesCommand
		{
			get { return invertSelectedDiagramSeriesCommand; }
		}

		/// <summary>
		/// Get the command to invert the visibility of the currently selected complex series.
		/// </summary>
		public System.Windows.Input.ICommand InvertSelectedDiagramComplexSeriesCommand
		{
			get { return invertSelectedDiagramComplexSeriesCommand; }
		}

        public System.Windows.Input.ICommand SetAutoHorizontalAxisLabelCommand
        {
            get { return setAutoHorizontalAxisLabelCommand; }
        }

        public System.Windows.Input.ICommand SetAutoVerticalAxisLabelCommand
        {
            get { return setAutoVerticalAxisLabelCommand; }
        }
        #endregion

        #region Commands' delegates
        private void setAutoHorizontalAxisLabelExecute(object param)
        {
            HorizontalAxisLabel = diagram.GetAutoHorizontalAxisLabel();
        }

        private bool setAutoHorizontalAxisLabelCanExecute(object param)
        {
            return horizontalAxisMonitor is not null;
        }

        private void setAutoVerticalAxisLabelExecute(object param)
        {
            VerticalAxisLabel = diagram.GetAutoVerticalAxisLabel();
        }

        private bool setAutoVerticalAxisLabelCanExecute(object param)
        {
            // The auto vertical label needs at least one visible series, either simple or complex.
            return DiagramSeries.Count(d => d.Show) > 0  || DiagramComplexSeries.Count(d => d.Show) > 0;
        }

		// AddNewComplexSeries
		private bool addNewComplexSeriesOKCanExecute(object param)
		{
			return !string.IsNullOrEmpty(NewExpression);
		}

		private void addNewComplexSeriesOKExecute(object param)
		{
			// Create returns null and an error text when the expression is invalid. The add box
			// then stays open and shows the error.
			var newComplexSeries = AtenaStudio.ObjectModel.DiagramComplexSeries.Create(NewExpression, Diagram, out string error);
			if (newComplexSeries is null)
			{
				ExpressionError = error;
				return;
			}

			ExpressionError = null;
			DiagramComplexSeries.Add(newComplexSeries);
			SelectedDiagramComplexSeriesIndex = DiagramComplexSeries.IndexOf(newComplexSeries);
			AddNewComplexSeriesBoxVisibility = Visibility.Collapsed;
			updateUnitDistances();
			updateMinMaxValue();
			OnPropertyChanged("SetAutoVerticalAxisLabelCommand");
		}

		// AddNewSeries
		private void addNewSeriesOKExecute(object param)
		{
			// A virtual component is the "[All]" entry and carries no data itself. It expands into
			// all real components, and nothing is added if no monitor is selected.
			if (NewSeriesAxisMonitorComponent is not null &&
				NewSeriesAxisMonitorComponent is OutputMonitorVirtualComponent)
			{
				if (NewSeriesAxisMonitor is not null)
				{
					foreach (var monitorComponent in NewSeriesAxisMonitor.Components)
					{
						addNewDiagramSeries(monitorComponent);
					}
				}
			}
			else
			{
				// A null component still creates a series with null Data.
				addNewDiagramSeries(NewSeriesAxisMonitorComponent);
			}

			AddNewSeriesBoxVisibility = Visibility.Collapsed;
			updateUnitDistances();
			updateMinMaxValue();
			OnPropertyChanged("SetAutoVerticalAxisLabelCommand");
		}

		private void addNewDiagramSeries(OutputMonitorComponent data)
		{
			int labelNumber;
			// A new label number is one more than the highest existing number, not the count. For
			// example, labels numbered 1 and 3 give 4, so removed numbers are never reused while
			// higher ones exist.
			if (DiagramSeries.Count == 0)
				labelNumber = 1;
			else
				labelNumber = DiagramSeries.Select(s => AtenaStudio.ObjectModel.DiagramSeries.GetNumberFromLabel(s.Label)).Max() + 1;

			var newSeries = new DiagramSeries(AtenaStudio.ObjectModel.DiagramSeries.GetLabel(labelNumber));
			newSeries.Data = data;
			DiagramSeries.Add(newSeries);
			SelectedDiagramSeriesIndex = DiagramSeries.IndexOf(newSeries);
		}

		private void addNewSeriesCancelExecute(object param)
		{
			AddNewSeriesBoxVisibility = Visibility.Collapsed;
		}

		private void addNewComplexSeriesCancelExecute(object param)
		{
			AddNewComplexSeriesBoxVisibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Implements the logic to command invertSelectedDiagramSeriesCommand
		/// </summary>
		/// <param name="param">the SelectedDiagramSeriesIndex</param>
		private void invertSelectedDiagramSeriesExecute(object param)
		{
			// The selected index is used directly without a range check.
			DiagramSeries[SelectedDiagramSeriesIndex].Show = !DiagramSeries[SelectedDiagramSeriesIndex].Show;
		}

		/// <summary>
		/// Implements the logic to command invertSelectedDiagramComplexSeriesCommand
		/// </summary>
		/// <param name="param">the SelectedDiagramComplexSeriesIndex</param>
		private void invertSelectedDiagramComplexSeriesExecute(object param)
		{
			DiagramComplexSeries[SelectedDiagramComplexSeriesIndex].Show = !DiagramComplexSeries[SelectedDiagramComplexSeriesIndex].Show;
		}
        #endregion Commands' delegates

        #region Private methods
		private void updateAvailableValues()
		{
			if (Analysis.Current is not null)
			{
				AvailableValues.Clear();
				AvailableMonitors.Clear();
				AvailableMonitorComponents.Clear();
				AvailableMonitorComponentsForNewSeries.Clear();

				// Fill the available monitors according the selected monitor type
				switch (SelectedMonitorType) 
                {
					case TrackingOptions.EachIteration:
						foreach (var monitor in Analysis.Current.Monitors.Values.Where((m) => m.MonitorEachIteration))
						{
							AvailableMonitors.Add(monitor);
							foreach (var component in monitor.Components)
							{
								AvailableValues.Add(component);
							}
						}
						break;
					case TrackingOptions.EachStep:
						foreach (var monitor in Analysis.Current.Monitors.Values.Where((m) => !m.MonitorEachIteration)) 
						{
							AvailableMonitors.Add(monitor);
							foreach (var component in monitor.Components)
							{
								AvailableValues.Add(component);
							}
						}
						// For PerSteps the list holds step monitors, then a separator and a header
						// entry, then the per-iteration monitors except the iteration time
						// monitor. The flag names mark these entries, which are placeholders and
						// not real monitors.
						var headerMonitor = new OutputMonitor(headerFlag);
						var separatorMonitor = new OutputMonitor(separatorFlag);
						var headerComponent = new OutputMonitorComponent(headerFlag, "", headerMonitor);
						var separatorComponent = new OutputMonitorComponent(separatorFlag, "", separatorMonitor);

						AvailableMonitors.Add(separatorMonitor);
						AvailableMonitors.Add(headerMonitor);

						AvailableValues.Add(separatorComponent);
						AvailableValues.Add(headerComponent);

						foreach (var monitor in Analysis.Current.Monitors.Values.Where((m) => m.MonitorEachIteration && m != Analysis.Current.TimeMonitorIterations))
						{
							AvailableMonitors.Add(monitor);
							foreach (var component in monitor.Components)
							{
								AvailableValues.Add(component);
							}
						}
						break;
				}
			}
		}

		private void updateAvailableMonitorComponents()
		{
			if (Analysis.Current is not null)
			{
				AvailableMonitorComponents.Clear();

				if (HorizontalAxisMonitor is not null)
				{
					foreach (var monitorComponent in HorizontalAxisMonitor.Components)
					{
						AvailableMonitorComponents.Add(monitorComponent);
					}
				}

				// Changing the x-axis monitor always selects its first component, or null when it
				// has none. A component chosen earlier is lost unless set again.
				HorizontalAxisMonitorComponent = AvailableMonitorComponents.FirstOrDefault();

				// The component picker is hidden for time monitors and when there is no component,
				// since there is nothing to choose.
				HorizontalAxisMonitorComponentVisibility = (HorizontalAxisMonitorComponent is null || isTimeMonitor(HorizontalAxisMonitor)) ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		private void updateAvailableMonitorComponentsForNewSeries()
		{
			if (Analysis.Current is not null)
			{
				AvailableMonitorComponentsForNewSeries.Clear();

				if (NewSeriesAxisMonitor is not null)
				{
					// The "[All]" entry is offered only when the monitor has two or more
					// components. When it is chosen, addNewSeriesOKExecute adds one series per
					// component.
					if (NewSeriesAxisMonitor.Components.Count > 1)
					{
						var allComponentsVirtualMonitor = new OutputMonitorVirtualComponent("[All]");
						AvailableMonitorComponentsForNewSeries.Add(allComponentsVirtualMonitor);
					}
					foreach (var monitorComponent in NewSeriesAxisMonitor.Components)
					{
						AvailableMonitorComponentsForNewSeries.Add(monitorComponent);
					}
				}
				NewSeriesAxisMonitorComponent = AvailableMonitorComponentsForNewSeries.FirstOrDefault();

				NewSeriesAxisMonitorComponentVisibility = (NewSeriesAxisMonitorComponent is null || isTimeMonitor(NewSeriesAxisMonitor)) ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		private void updateUnitDistances()
		{
			// The view's distances and limits can be refreshed only while a diagram window is the
			// active document. Otherwise the values are left as they are and nothing is raised.
			if (WindowManager.CurrentInstance.ActiveDocument is DiagramWindow dw && dw.diagramView is not null)
			{
				dw.diagramView.UpdateUnitDistances();
				OnPropertyChanged("XUnitDistance");
				OnPropertyChanged("YUnitDistance");
			}
		}

		private void updateMinMaxValue()
        {
            if (WindowManager.CurrentInstance.ActiveDocument is DiagramWindow dw && dw.diagramView is not null)
            {
                dw.diagramView.UpdateMinMaxValue();
                OnPropertyChanged("XMinValue");
                OnPropertyChanged("YMinValue");
                OnPropertyChanged("XMaxValue");
                OnPropertyChanged("YMaxValue");
            }
        }

		private void addSeriesExecute(object param)
		{
			AddNewSeriesBoxVisibility = Visibility.Visible;
			NewSeriesAxisMonitor = AvailableMonitors.FirstOrDefault();
			IsNewSeriesOKFocused = true;
			updateUnitDistances();
			updateMinMaxValue();
		}

		private bool addSeriesCanExecute(object param)
		{
			return Analysis.Current is not null;
		}

		private void addComplexSeriesExecute(object param)
		{
			AddNewComplexSeriesBoxVisibility = Visibility.Visible;
			NewExpression = null;
			IsNewComplexSeriesOKFocused = true;
			updateUnitDistances();
			updateMinMaxValue();
		}

		private bool addComplexSeriesCanExecute(object param)
        {
			// A complex series can be added only once at least one simple series exists.
			return Analysis.Current is not null && DiagramSeries.Count > 0;
		}

		private void removeComplexSeriesExecute(object param)
		{
			DiagramComplexSeries.RemoveAt(SelectedDiagramComplexSeriesIndex);
			updateUnitDistances();
			updateMinMaxValue();
			OnPropertyChanged("SetAutoVerticalAxisLabelCommand");
		}

		private bool removeComplexSeriesCanExecute(object param)
		{
			return SelectedDiagramComplexSeriesIndex >= 0;
		}

		private void removeSeriesExecute(object param)
		{
			// This runs only with a selected index of 0 or more, as checked by
			// removeSeriesCanExecute. Complex series that use this series are collected first,
			// because they would lose their source when it is removed.
			var serie = DiagramSeries[SelectedDiagramSeriesIndex];
			
			// check if series to delete is included in some complex series
			bool removeSeries = true;
			var complexSeries = new System.Collections.Generic.List<DiagramComplexSeries>();
			if (DiagramComplexSeries is not null)
			{
				// check if contained
				foreach (var cs in DiagramComplexSeries)
				{
					if (cs.IncludedSeries.Contains(serie))
						complexSeries.Add(cs);
				}
				if (complexSeries.Count > 0)
				{
					var msgResult = WindowManager.ReportMessage(string.Format("Selected diagram series is included in other {0} complex diagram series.\nDo you want to delete them too?", complexSeries.Count), "Depedence on complex diagram series", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
					// Anything except OK, including closing the box, keeps both the series and the
					// complex series that depend on it.
					if (msgResult != MessageBoxResult.OK)
					{
						// not deleting
						removeSeries = false;
					}
				}
			}

			if (!removeSeries)
			{
				return;
			}

			// remove serie
			if (complexSeries is not null)
			{
				// Dependent complex series are removed before the series itself. The series is
				// then removed by the selected index, which the message box does not change.
				foreach (var cs in complexSeries)
				{
					DiagramComplexSeries.Remove(cs);
				}
			}
			DiagramSeries.RemoveAt(SelectedDiagramSeriesIndex);
			updateUnitDistances();
			updateMinMaxValue();
			OnPropertyChanged("SetAutoVerticalAxisLabelCommand");
		}

		private bool removeSeriesCanExecute(object param)
		{
			return SelectedDiagramSeriesIndex >= 0;
		}
		#endregion

		#region Protected methods
		protected override void SaveState()
		{
			// A new Diagram receives a property copy of the live one; Apply stays enabled only
			// while ObjectsAreEqual reports a difference from this snapshot.
			backupDiagram = new Diagram();
			ObjectMirror.CopyProperties(diagram, backupDiagram);

			// set ParentDiagram of backup diagram and update expression
			// backed expression might cache resolvePointIndex for a different model
			if (diagram.DiagramComplexSeries is not null && diagram.DiagramComplexSeries.Count == backupDiagram.DiagramComplexSeries.Count)
			{
				for(int i = 0; i < diagram.DiagramComplexSeries.Count; ++i)
				{
					backupDiagram.DiagramComplexSeries[i].SetDiagram(backupDiagram);
					backupDiagram.DiagramComplexSeries[i].Expression = diagram.DiagramComplexSeries[i].Expression;
				}
			}

			base.SaveState();
		}

		protected override void RestoreState()
		{
			// Before restoring, the backup is patched with the current x-axis value and series
			// data if the backup had none and the dialog now has them; without this, cancelling
			// would copy null monitor references back over values the user picked, leaving the
			// diagram with no x-axis or empty series.
			bool hasToSetHorizontalAxisMonitor = backupDiagram.HorizontalAxisValue is null && HorizontalAxisMonitorComponent is not null;
			bool hasToSetSeriesMonitor = backupDiagram.DiagramSeries.Any((serie) => serie.Data is null)
				&& DiagramSeries.All((serie) => serie.Data is not null);

			if (hasToSetHorizontalAxisMonitor || hasToSetSeriesMonitor)
			{
				backupDiagram.HorizontalAxisValue = HorizontalAxisMonitorComponent;
				// Series data is only carried over when both lists have the same length, because
				// the copy pairs series by position; with differing counts the backup is copied
				// back as it is.
				if (backupDiagram.DiagramSeries.Count == DiagramSeries.Count)
				{
					for (int i = 0; i < DiagramSeries.Count; ++i)
					{
						backupDiagram.DiagramSeries[i].Data = DiagramSeries[i].Data;
					}
				}
			}

			// The whole saved state is copied back onto the live diagram object, so anything bound
			// to this diagram keeps its reference and sees the restored values.
			ObjectMirror.CopyProperties(backupDiagram, diagram);

			// set ParentDiagram of diagram and update expression
			// backed expression might cache resolvePointIndex for a different model
			if (diagram.DiagramComplexSeries is not null && diagram.DiagramComplexSeries.Count == backupDiagram.DiagramComplexSeries.Count)
			{
				for(int i = 0; i < diagram.DiagramComplexSeries.Count; ++i)
				{
					diagram.DiagramComplexSeries[i].SetDiagram(diagram);
					diagram.DiagramComplexSeries[i].Expression = backupDiagram.DiagramComplexSeries[i].Expression;
				}
			}

			base.RestoreState();
		}

		private bool diagramHasChanged()
		{
			return !ObjectMirror.ObjectsAreEqual(diagram, backupDiagram);
		}

        private bool isValidMinMaxValue()
        {
            // Equal limits fail here as well, so OK and Apply reject a zero-width range. The
            // per-field validation below flags only min greater than max, and only for
            // non-automatic limits.
            return (XMinValue < XMaxValue) && (YMinValue < YMaxValue);
        }

        private void informAboutNonValidMinMaxValue()
        {
            string caption = string.Empty;
            // Each invalid axis adds its own line, so the message can contain two lines before the
            // final request to correct the values.
            if (XMinValue >= XMaxValue)
            {
                caption += string.Format("TabSection Horizontal axis: Min value {0} must be less than max value {1}.\n", XMinValue.ToString("G7"), XMaxValue.ToString("G7"));
            }
            if (YMinValue >= YMaxValue)
            {
                caption += string.Format("TabSection Vertical axis: Min value {0} must be less than max value {1}.\n", YMinValue.ToString("G7"), YMaxValue.ToString("G7"));
            }
            caption += "Please correct and apply again.";
            WindowManager.ReportMessage(caption, "Can not confirm diagram", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }
		#endregion

		#region Protected Implementation
        protected override void OKExecute()
        {
            if (!isValidMinMaxValue())
            {
                informAboutNonValidMinMaxValue();
                return;
            }
            base.OKExecute();
        }

        protected override void ApplyExecute()
        {
            if (!isValidMinMaxValue())
            {
                informAboutNonValidMinMaxValue();
                return;
            }
            base.ApplyExecute();
        }

		protected override bool OKCanExecute
		{
			get
			{
				// OK requires an x-axis value and at least one series, and it is disabled while
				// either add box is open so a pending choice is not dropped without notice.
				return (Diagram.HorizontalAxisValue is not null && 
					Diagram.DiagramSeries is not null && Diagram.DiagramSeries.Count > 0 &&
					AddNewSeriesBoxVisibility != Visibility.Visible &&
					AddNewComplexSeriesBoxVisibility != Visibility.Visible);
			}
		}

		protected override bool CancelCanExecute
		{
			get { return true; }
		}

		protected override bool ApplyCanExecute
		{
			get { return diagramHasChanged(); }
		}

		protected override void Dispose(bool disposing)
		{
			// The same delegate instance stored in the constructor is detached. A new lambda would
			// not match, and the diagram would keep this view model reachable.
			diagram.PropertyChanged -= diagramPropertyChangedHandler;
			base.Dispose(disposing);
		}
		#endregion

		#region IDataErrorInfo members

		public string Error
		{
			get { return null; }
		}

		public string this[string columnName]
		{
			get
			{
				string result = null;
				switch (columnName)
				{
					case "XMinValue":
						// Only a strictly greater min is flagged, and only for a limit that is set
						// manually. Equal limits show no field error, but OK and Apply still
						// reject them.
						if (!UseXAutoMinValue && (XMinValue > XMaxValue))
						{
							result = string.Format("Min value {0} must be less than max value {1}.", XMinValue.ToString("G7"), XMaxValue.ToString("G7"));
						}
						break;
					case "XMaxValue":
						if (!UseXAutoMaxValue && (XMinValue > XMaxValue))
						{
							result = string.Format("Max value {0} must be greater than min value {1}.", XMaxValue.ToString("G7"), XMinValue.ToString("G7"));
						}
						break;
					case "YMinValue":
						if (!UseYAutoMinValue && (YMinValue > YMaxValue))
						{
							result = string.Format("Min value {0} must be less than max value {1}.", YMinValue.ToString("G7"), YMaxValue.ToString("G7"));
						}
						break;
					case "YMaxValue":
						if (!UseYAutoMaxValue && (YMinValue > YMaxValue))
						{
							result = string.Format("Max value {0} must be greater than min value {1}.", YMaxValue.ToString("G7"), YMinValue.ToString("G7"));
						}
						break;
				}
				return result;
			}
		}
		#endregion
	}
}
