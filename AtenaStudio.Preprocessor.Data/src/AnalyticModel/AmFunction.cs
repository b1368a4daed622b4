using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	[SerializeName("AmFunction")]
	[ClassDisplayString("Function")]
	/// <summary>
	/// Represents an analysis function.
	/// </summary>
	public class AmFunction:
		AmObject, ISerializableObject, ICreateClone<AmFunction>
	{
		#region Constants
		/// <summary>
		/// Name of this root node in XML format.
		/// </summary>
		public static readonly string RootName = "Function";

		/// <summary>
		/// Array of colors that are used when series colors are not specified explicitly.
		/// </summary>
		public static readonly Color[] DefaultColorsOfSeries =
			new Color[] { Colors.Green, Colors.Blue, Colors.Red, Colors.Magenta, Colors.Orange, Colors.Brown, Colors.DarkGreen, Colors.Gray };

		#endregion

		#region Events
		/// <summary>
		/// Occurs when selection of an function is changed.
		/// </summary>
		public static event EventHandler IsSelectedChanged;

		#endregion

		#region Fields
		bool _showLegend;
		AmFunctionType _functionType;
		double _functionConstant;
		string _functionConstantUnit;
		bool _isMultipliedByConstant;
		bool _isDrawnMultipliedByConstant;
		bool _horizontalAxisEnabled;
		bool _canChangeFunctionType;
		bool _showPrefixForFocusedPoint;
		bool _autoUpdateLabels;
		string _verticalAxisLabel;
		double? _minAxisX;
		double? _maxAxisX;
		double? _minAxisY;
		double? _maxAxisY;

		bool _isDefinedByListOfCoords;
		bool _showPoints;
		string _equation;
		string _equationFrom;
		string _equationTo;
		int _equationSamplesCount;

		List<AmFunctionVerticalSeries> _verticalSeries;
		AmFunctionSeries _horizontalSeries;

		public string GidImportName;

		#endregion

		#region Static methods
		/// <summary>
		/// Interpolates and returns vert. value on monotone horiz/vert pair series. If the function series is not monotone, returns 0.
		/// </summary>
		/// <param name="horizValue"></param>
		/// <param name="function"></param>
		/// <returns></returns>
		public static double GetVerticalValueOnHorizontalMonotoneFunction(double horizValue, AmFunction function)
		{
			// if the series are not monotone, there can be multiple vert. values for the specified horiz value, so return default (0.0)
			if (!function.HorizontalSeries.IsMonotone)
				return 0;

			// if value is outside (before first or after last value), return first/last vert. value
			if (horizValue < function.HorizontalSeries.Values.First())
				return function.VerticalSeries[0].Values.First();
			// Values outside the horizontal range are clamped to the first or last vertical value
			// rather than extrapolated; the comparison assumes the first value is the smallest.
			if (horizValue > function.HorizontalSeries.Values.Last())
				return function.VerticalSeries[0].Values.Last();

			// otherwise, locate the relevant segment and interpolate
			for (int i = 1; i < function.HorizontalSeries.Values.Count; i++)
			{
				// Exact hits return the stored value directly, so a point equal to a table entry
				// is never interpolated.
				if (horizValue == function.HorizontalSeries.Values[i - 1]) // value == first point
					return function.VerticalSeries[0].Values[i - 1];
				if (horizValue == function.HorizontalSeries.Values[i]) // value == second point
					return function.VerticalSeries[0].Values[i];
				if (horizValue > function.HorizontalSeries.Values[i - 1] && horizValue < function.HorizontalSeries.Values[i]) // value between first and second
				{
					double horS = function.HorizontalSeries.Values[i - 1];
					double horE = function.HorizontalSeries.Values[i];
					double verS = function.VerticalSeries[0].Values[i - 1];
					double verE = function.VerticalSeries[0].Values[i];
					// Linear interpolation within the segment: with points (2, 10) and (4, 30),
					// horizValue 3 gives 10 + 20 * 0.5 = 20.
					return verS + (verE - verS) * ((horizValue - horS) / (horE - horS));
				}
			}

			// not found b/c apparently not monotone
			return function.VerticalSeries[0].Values.Last();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this object contains <see langword="true"/> (not <see langword="null"/>) errors.
		/// </summary>
		public override bool HasTrueErrors
		{
			get
			{
				// Errors from the base class come first; limit and monotonicity violations count
				// as errors, while standard-range violations are only warnings.
				if (base.HasTrueErrors)
					return base.HasTrueErrors;

				if (!IsLimitValid)
					return true;

				if (!IsMonotoneValid)
					return true;

				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this object contains warnings.
		/// </summary>
		public override bool HasWarnings
		{
			get
			{
				if (base.HasWarnings)
					return base.HasWarnings;

				if (!IsStandardValid)
					return true;

				return false;
			}
		}

		/// <summary>
		/// Gets or sets whether this function's chart should show legend.
		/// </summary>
		public bool ShowLegend
		{
			get => _showLegend;
			set => SetProperty(ref _showLegend, value);
		}

		/// <summary>
		/// Gets or sets type of the function.
		/// </summary>
		public AmFunctionType FunctionType
		{
			get => _functionType;
			set => SetProperty(ref _functionType, value);
		}

		/// <summary>
		/// Gets or sets default value of function constant.
		/// </summary>
		public double FunctionConstant
		{
			get => _functionConstant;
			set
			{
				if (SetProperty(ref _functionConstant, value))
					RaisePropertyChanged(() => FunctionConstantText);
			}
		}

		/// <summary>
		/// Unit of the function constant.
		/// </summary>
		public string FunctionConstantUnit
		{
			get => _functionConstantUnit;
			set
			{
				if (SetProperty(ref _functionConstantUnit, value))
					RaisePropertyChanged(() => FunctionConstantText);
			}
		}

		/// <summary>
		/// Displayed text of function constant.
		/// </summary>
		public string FunctionConstantText =>
			IsMultipliedByConstant ? FunctionConstantUnit == null ? UnitsConverter.ConvertToUserUnits(FunctionConstantUnit, FunctionConstant).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) :
			$"{UnitsConverter.ConvertToUserUnits(FunctionConstantUnit, FunctionConstant).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)} [{FunctionConstantUnit}]" : string.Empty;

		/// <summary>
		/// Get/Set value stored in a _isMultipliedByConstant
		/// </summary>
		public bool IsMultipliedByConstant
		{
			get => _isMultipliedByConstant;
			set => SetProperty(ref _isMultipliedByConstant, value);
		}

		/// <summary>
		/// Get/Set value stored in a _isDrawnMultipliedByConstant
		/// </summary>
		public bool IsDrawnMultipliedByConstant
		{
			get => _isDrawnMultipliedByConstant;
			set => SetProperty(ref _isDrawnMultipliedByConstant, value);
		}

		/// <summary>
		/// Get/Set value indicating whether an use can set function values for other axes than horizontal one.
		/// </summary>
		public bool HorizontalAxisEnabled
		{
			get => _horizontalAxisEnabled;
			set => SetProperty(ref _horizontalAxisEnabled, value);
		}

		/// <summary>
		/// Get/Set value indicating whether an use can change function type.
		/// </summary>
		public bool CanChangeFunctionType
		{
			get => _canChangeFunctionType;
			set => SetProperty(ref _canChangeFunctionType, value);
		}

		/// <summary>
		/// Get/Set value used in FocusedElementTooltip to determine whether prefix should be used with; works in relation to horizontal axis of the function.
		/// </summary>
		public bool ShowPrefixForFocusedPoint
		{
			get => _showPrefixForFocusedPoint;
			set => SetProperty(ref _showPrefixForFocusedPoint, value);
		}

		/// <summary>
		/// Get/Set value indicating whether our app automatically updates labels for tendon functions
		/// </summary>
		public bool AutoUpdateLabels
		{
			get => _autoUpdateLabels;
			set => SetProperty(ref _autoUpdateLabels, value);
		}

		/// <summary>
		/// Get/Set value indicating what vertical axis label says
		/// </summary>
		public string VerticalAxisLabel
		{
			get => _verticalAxisLabel;
			set => SetProperty(ref _verticalAxisLabel, value);
		}

		/// <summary>
		/// Get/Set value indicating minimal X for graph drawing
		/// </summary>
		public double? MinAxisX
		{
			get => _minAxisX;
			set => SetProperty(ref _minAxisX, value);
		}

		/// <summary>
		/// Get/Set value indicating maximal X for graph drawing
		/// </summary>
		public double? MaxAxisX
		{
			get => _maxAxisX;
			set => SetProperty(ref _maxAxisX, value);
		}

		/// <summary>
		/// Get/Set value indicating minimal Y for graph drawing
		/// </summary>
		public double? MinAxisY
		{
			get => _minAxisY;
			set => SetProperty(ref _minAxisY, value);
		}

		/// <summary>
		/// Get/Set value indicating maximal Y for graph drawing
		/// </summary>
		public double? MaxAxisY
		{
			get => _maxAxisY;
			set => SetProperty(ref _maxAxisY, value);
		}

		/// <summary>
		/// Gets raw parent objects materials and material components that use this function.
		/// </summary>
		public IEnumerable<FunctionTemplateParameter<Material>> ParentMaterialParameters
		{
			get
			{
				List<FunctionTemplateParameter<Material>> result = new List<FunctionTemplateParameter<Material>>();

				foreach (var m in DataCenter.Instance.Materials)
				{
					IEnumerable<FunctionTemplateParameter<Material>> testParameters = m.Parameters.Values.OfType<FunctionTemplateParameter<Material>>();
					result.AddRange(testParameters.Where(p => p.Function == this));
				}

				return result;
			}
		}

		/// <summary>
		/// Gets plugin parameters that use this function.
		/// </summary>
		public IEnumerable<FunctionTemplateParameter<AtenaStudio.Preprocessor.Data.Plugin>> ParentPluginParameters
		{
			get
			{
				List<FunctionTemplateParameter<AtenaStudio.Preprocessor.Data.Plugin>> result = new List<FunctionTemplateParameter<AtenaStudio.Preprocessor.Data.Plugin>>();

				foreach (var m in DataCenter.Instance.Plugins)
				{
					IEnumerable<FunctionTemplateParameter<AtenaStudio.Preprocessor.Data.Plugin>> testParameters = m.Parameters.Values.OfType<FunctionTemplateParameter<AtenaStudio.Preprocessor.Data.Plugin>>();
					result.AddRange(testParameters.Where(p => p.Function == this));
				}

				return result;
			}
		}

		/// <summary>
		/// Gets parent objects materials that use this function.
		/// </summary>
		public IEnumerable<Material> ParentMaterials
		{
			get
			{
				List<Material> result = new List<Material>();

				// may be currently edited, then this may be not in data center collection
				if (ActiveState.TemplatedObject is Material editTemplatedMaterial)
					result.Add(editTemplatedMaterial);

				foreach (var m in DataCenter.Instance.Materials)
				{
					IEnumerable<FunctionTemplateParameter<Material>> testParameters = m.Parameters.Values.OfType<FunctionTemplateParameter<Material>>();
					result.AddRange(testParameters.Where(p => p.Function == this).Select(p => p.ParentObject));
				}

				return result.Distinct();
			}
		}

		/// <summary>
		/// Gets parent reinforcement elements types using this function.
		/// </summary>
		public IEnumerable<REType> ParentRETypes
		{
			get
			{
				List<REType> res = new List<REType>();

				foreach (RECurveType rt in DataCenter.Instance.ElementTypes.RETypes.OfType<RECurveType>())
				{
					// One cable type can refer to this function in several slots and is added once
					// for each; Distinct returns it once.
					if (rt.Geometry is GeometryCable)
					{
						GeometryCable rotity = rt.Geometry as GeometryCable;

						if (rotity.FunctionForBondStrength == this)
							res.Add(rt);
						if (rotity.FunctionForTemperature == this)
							res.Add(rt);
						if (rotity.FunctionForCorrosion == this)
							res.Add(rt);
						if (rotity.FunctionForLocation == this)
							res.Add(rt);
						if (rotity.FunctionForAging == this)
							res.Add(rt);
						if (rotity.FunctionForRadiationTime == this)
							res.Add(rt);
						if (rotity.FunctionForRadiationBond == this)
							res.Add(rt);
						if (rotity.FunctionForRadiationSlip == this)
							res.Add(rt);
					}
				}

				return res.Distinct();
			}
		}

		/// <summary>
		/// Gets parent analysis conditions.
		/// </summary>
		public IEnumerable<AmCondition> ParentAmConditions
		{
			get
			{
				List<AmCondition> result = new List<AmCondition>();

				foreach (AmCondition condition in DataCenter.Instance.AmConditions)
				{
					if (condition.AllFunctions != null)
					{
						foreach (AmFunction function in condition.AllFunctions)
						{
							if (function == this)
								result.Add(condition);
						}
					}
				}

				return result.Distinct();
			}
		}

		/// <summary>
		/// Gets parent load cases.
		/// </summary>
		public IEnumerable<AmIntervalLoadCase> ParentIntervalLoadCases
		{
			get
			{
				List<AmIntervalLoadCase> result = new List<AmIntervalLoadCase>();

				foreach (AmTask task in DataCenter.Instance.AmTasks)
				{
					foreach (AmInterval interval in task.Intervals)
					{
						result.AddRange(interval.IntervalLoadCases.Where(ilc => ilc.Function == this));
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Gets parent intervals.
		/// </summary>
		public IEnumerable<AmInterval> ParentIntervals
		{
			// Evaluated lazily: the tasks are walked again on each enumeration and reflect the
			// current state.
			get
			{
				foreach (AmTask task in DataCenter.Instance.AmTasks)
				{
					foreach (AmInterval interval in task.Intervals)
					{
						if (interval.FunctionForCycles == this || interval.FunctionForMultiplier == this || interval.FunctionForTime == this)
							yield return interval;
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating if function is series, when a user enters the serie points.
		/// </summary>
		public bool IsDefinedByListOfCoords { get => _isDefinedByListOfCoords; set => SetProperty(ref _isDefinedByListOfCoords, value); }

		/// <summary>
		/// Gets/sets a  value indicating if the graph points are visible.
		/// </summary>
		public bool ShowPoints { get => _showPoints; set => SetProperty(ref _showPoints, value); }

		/// <summary>
		/// Gets a value indicating whether function series satisfy rule for monotone.
		/// </summary>
		public bool IsMonotoneValid => (HorizontalSeries.IsMonotone || !HorizontalSeries.MustBeMonotone) && VerticalSeries.All(v => v.IsMonotone || !v.MustBeMonotone);

		public bool IsStandardValid => HorizontalSeries.IsStandardValid && VerticalSeries.All(s => s.IsStandardValid);

		public bool IsLimitValid => HorizontalSeries.IsLimitValid && VerticalSeries.All(s => s.IsLimitValid);

		public bool CanBeEmpty { get; set; }

		/// <summary>
		/// Gets/sets a  value indicating the equation used to calculate function points.
		/// </summary>
		public string Equation
		{
			get => _equation;
			set => SetProperty(ref _equation, value);
		}

		/// <summary>
		/// Gets/sets a  value indicating the start X value of equation.
		/// </summary>
		public string EquationFrom
		{
			get => _equationFrom;
			set => SetProperty(ref _equationFrom, value);
		}

		/// <summary>
		/// Gets/sets a value indicating the end X value of equation.
		/// </summary>
		public string EquationTo
		{
			get => _equationTo;
			set => SetProperty(ref _equationTo, value);
		}

		/// <summary>
		/// Gets/sets a value indicating number of points sampled between <see cref="EquationFrom"/> and <see cref="EquationTo"/> to be computed with a <see cref="Equation"/> equation.
		/// </summary>
		public int EquationSamplesCount
		{
			get => _equationSamplesCount;
			set => SetProperty(ref _equationSamplesCount, value);
		}

		/// <summary>
		/// Vertical series.
		/// </summary>
		public List<AmFunctionVerticalSeries> VerticalSeries => _verticalSeries;

		/// <summary>
		/// Horizontal series.
		/// </summary>
		public AmFunctionSeries HorizontalSeries
		{
			get => _horizontalSeries;
			set => SetProperty(ref _horizontalSeries, value);
		}

		/// <summary>
		/// Gets a value indicating whether this function is selected according to UI.
		/// </summary>
		public override bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			protected set
			{
				// The static event fires only on an actual change and is shared by all functions,
				// so the sender identifies the function.
				if (SetProperty(ref _isSelected, value))
				{
					// raise static event, so that others can listen to changes (e.g. SelectionCenter)
					IsSelectedChanged?.Invoke(this, null);
				}
			}
		}

		/// <summary>
		/// Indicates whether is function used elsewhere (e.g. in reinforcement elements)
		/// </summary>
		public bool IsUsed
		{
			// Intervals, load cases and plugin parameters are not checked here, so a function used
			// only there counts as unused.
			get
			{
				foreach (Material m in DataCenter.Instance.Materials)
				{
					if (m.Parameters.Values.OfType<FunctionTemplateParameter<Material>>().Where(p => p.Function == this).Any())
						return true;
				}

				foreach (RECurveType rt in DataCenter.Instance.ElementTypes.RETypes.OfType<RECurveType>())
				{
					if (rt.Geometry is GeometryCable)
					{
						GeometryCable rotity = rt.Geometry as GeometryCable;

						if (rotity.FunctionForBondStrength == this || rotity.FunctionForTemperature == this || rotity.FunctionForCorrosion == this || rotity.FunctionForLocation == this || 
							rotity.FunctionForAging == this || rotity.FunctionForRadiationTime == this || rotity.FunctionForRadiationBond == this || rotity.FunctionForRadiationSlip == this)
							return true;
					}
				}

				foreach (AmCondition condition in DataCenter.Instance.AmConditions)
				{
					if (condition.AllFunctions != null)
					{
						foreach (AmFunction f in condition.AllFunctions)
						{
							if (f == this)
								return true;
						}
					}
				}

				return false;
			}
		}

		#endregion


		#region ctors
		/// <summary>
		/// Default ctor.
		/// </summary>
		/// <param name="name">Object name.</param>
		public AmFunction(string name = null)
			: base(false)
		{
			// The default is a single straight line from (0,0) to (1,1) with one vertical series,
			// before defaults are applied.
			Name = name ?? GetAutomaticName();
			var vs = new AmFunctionVerticalSeries("y", 0);
			vs.Values.Add(0);
			vs.Values.Add(1);
			_verticalSeries = new List<AmFunctionVerticalSeries>();
			_verticalSeries.Add(vs);
			_horizontalSeries = new AmFunctionSeries("x");
			_horizontalSeries.Values.Add(0);
			_horizontalSeries.Values.Add(1);

			SetDefault();
		}

		/// <summary>
		/// Copy ctor.
		/// </summary>
		/// <param name="function">Function to be cloned.</param>
		/// <param name="cloneType">Clone type.</param>
		public AmFunction(AmFunction function, CloneTypes cloneType)
			: base(function, cloneType)
		{
			this._showLegend = function.ShowLegend;
			this._functionType = function.FunctionType;
			this._functionConstant = function.FunctionConstant;
			this._functionConstantUnit = function.FunctionConstantUnit;
			this._isMultipliedByConstant = function.IsMultipliedByConstant;
			this._isDrawnMultipliedByConstant = function.IsDrawnMultipliedByConstant;
			this._horizontalAxisEnabled = function.HorizontalAxisEnabled;
			this._canChangeFunctionType = function.CanChangeFunctionType;
			this._showPrefixForFocusedPoint = function._showPrefixForFocusedPoint;
			this._autoUpdateLabels = function.AutoUpdateLabels;
			_verticalAxisLabel = function.VerticalAxisLabel;
			_minAxisX = function.MinAxisX;
			_maxAxisX = function.MaxAxisX;
			_minAxisY = function.MinAxisY;
			_maxAxisY = function.MaxAxisY;

			this._isDefinedByListOfCoords = function.IsDefinedByListOfCoords;
			this._equation = function.Equation;
			this._equationFrom = function.EquationFrom;
			this._equationTo = function.EquationTo;
			this._equationSamplesCount = function.EquationSamplesCount;

			// The series are copied so that editing the clone does not change the source
			// function's values.
			_verticalSeries = new List<AmFunctionVerticalSeries>();
			foreach (AmFunctionVerticalSeries vseries in function.VerticalSeries)
			{
				_verticalSeries.Add(new AmFunctionVerticalSeries(vseries));
			}
			_horizontalSeries = new AmFunctionSeries(function.HorizontalSeries);
		}
		#endregion

		#region Functions
		/// <summary>
		/// Gets default name of self.
		/// </summary>
		/// <returns></returns>
		public override string GetAutomaticName()
		{
			return NamesHelper.GetSuitableName(AtenaStudio.Localization.Analysis.Function,
				DataCenter.Instance.AmFunctions.Select(f => f.Name));
		}

		/// <summary>
		/// Sets default values.
		/// </summary>
		protected override void SetDefault()
		{
			this.SetDefaultValues(AmFunctionConstants.DefaultValues);
		}

		/// <summary>
		/// Adds new record to the bottom of the table.
		/// </summary>
		/// <param name="horizValue">Value of the horizontal series.</param>
		/// <param name="vertValues">Values of vertical series.</param>
		/// <param name="horizFromUnit"></param>
		/// <param name="vertFromUnits"></param>
		public void AddRecord(double horizValue, double[] vertValues, string horizFromUnit, string[] vertFromUnits)
		{
			InsertRecord(HorizontalSeries.Values.Count, horizValue, vertValues, horizFromUnit, vertFromUnits);
		}

		/// <summary>
		/// Adds new record to the bottom of the table.
		/// </summary>
		/// <param name="horizValue">Value of the horizontal series.</param>
		/// <param name="vertValues">Values of vertical series.</param>
		public void AddRecord(double horizValue, double[] vertValues)
		{
			InsertRecord(HorizontalSeries.Values.Count, horizValue, vertValues, HorizontalSeries.Unit, VerticalSeries.Select(fs => fs.Unit).ToArray());
		}

		/// <summary>
		/// Adds new record into the table on the defined index.
		/// </summary>
		/// <param name="insertIndex">Insert index.</param>
		/// <param name="horizValue">Value of the horizontal series.</param>
		/// <param name="vertValues">Values of vertical series.</param>
		/// <param name="horizFromUnit"></param>
		/// <param name="vertFromUnits"></param>
		public void InsertRecord(int insertIndex, double horizValue, double[] vertValues, string horizFromUnit, string[] vertFromUnits)
		{
			// The horizontal value is always converted from horizFromUnit into the series' own
			// unit before it is stored.
			double v = UnitsConverter.Convert(HorizontalSeries.Quantity, horizFromUnit, HorizontalSeries.Unit, horizValue, Name);
			HorizontalSeries.Values.Insert(insertIndex, v);

			int v_index = 0;
			foreach (AmFunctionVerticalSeries verSerie in VerticalSeries)
			{
				// Vertical values are converted only when the series has a quantity and source
				// units are given; otherwise the raw value is inserted as is. vertValues must have
				// one entry per vertical series.
				double vert = verSerie.Quantity != null && vertFromUnits != null ? UnitsConverter.Convert(verSerie.Quantity, vertFromUnits[v_index],
					verSerie.Unit, vertValues[v_index], Name) : vertValues[v_index];
				verSerie.Values.Insert(insertIndex, vert);
				v_index++;
			}
		}

		/// <summary>
		/// Removes all records of the function.
		/// </summary>
		public void RemoveAllRecords()
		{
			HorizontalSeries.Values.Clear();
			foreach (AmFunctionVerticalSeries verSerie in VerticalSeries)
			{
				verSerie.Values.Clear();
			}
		}

		/// <summary>
		/// Removes records from function at selected rows.
		/// </summary>
		/// <param name="rows">Rows to remove.</param>
		public void RemoveRows(IEnumerable<int> rows)
		{
			// Rows are one-based and removed from the highest down, so earlier removals do not
			// shift the indices of rows still to be removed.
			foreach (int r in rows.OrderBy(s => -s))
			{
				HorizontalSeries.Values.RemoveAt(r - 1);
				foreach (AmFunctionVerticalSeries verSerie in VerticalSeries)
				{
					verSerie.Values.RemoveAt(r - 1);
				}
			}
		}

		/// <summary>
		/// Gets value at the defined row and column of the data grid.
		/// </summary>
		/// <param name="row">Coordinate of the chosen row in GUI grid.</param>
		/// <param name="col">Coordinate of the chosen column in GUI grid.</param>
		/// <returns></returns>
		public double GetValue(int row, int col)
		{
			// Column 1 is the horizontal series and columns 2 to Count+1 map to vertical series 0
			// to Count-1; out-of-range cells read as 0 and are not treated as errors.
			if (row < 1 || row > HorizontalSeries.Values.Count || col < 1 || col > VerticalSeries.Count + 1)
				return 0;

			return col == 1 ? HorizontalSeries.Values[row - 1] : VerticalSeries[col - 2].Values[row - 1];
		}

		/// <summary>
		/// Gets value converted into defined unit.
		/// </summary>
		/// <param name="row">Coordinate of the chosen row in GUI grid.</param>
		/// <param name="col">Coordinate of the chosen column in GUI grid.</param>
		/// <param name="toUnit"></param>
		/// <returns></returns>
		public double GetValueInUnit(int row, int col, string toUnit)
		{
			if (row < 1 || row > HorizontalSeries.Values.Count || col < 1 || col > VerticalSeries.Count + 1)
				return 0;

			if (col == 1)
				return UnitsConverter.Convert(HorizontalSeries.Quantity, HorizontalSeries.Unit, toUnit, HorizontalSeries.Values[row - 1]);

			AmFunctionSeries series = VerticalSeries[col - 2];
			return UnitsConverter.Convert(series.Quantity, series.Unit, toUnit, series.Values[row - 1]);
		}

		/// <summary>
		/// Gets values in the base units.
		/// </summary>
		/// <returns></returns>
		public double[] GetAllValuesInInpUnits()
		{
			// Values are laid out row by row: the horizontal value, then each vertical value, so
			// two vertical series give 3 entries per point.
			double[] array = new double[(VerticalSeries.Count + 1) * HorizontalSeries.Values.Count];

			var all_series = new List<AmFunctionSeries>();
			all_series.Add(HorizontalSeries);
			all_series.AddRange(VerticalSeries);

			int h = 0;

			for (int i = 0; i < HorizontalSeries.Values.Count; i++)
			{
				foreach (AmFunctionSeries serie in all_series)
				{
					array[h] = UnitsConverter.Convert(serie.Quantity, serie.Unit, serie.Values[i], PreProject.Instance.UnitsBaseSystem);
					h++;
				}
			}
			return array;
		}

		/// <summary>
		/// Gets + names of all series.
		/// </summary>
		/// <returns></returns>
		public string[] GetAllSeriesNames()
		{
			List<string> names = new List<string>() { HorizontalSeries.Name };
			names.AddRange(VerticalSeries.Select(vs => vs.Name));
			return names.ToArray();
		}

		/// <summary>
		/// Sets a new value to the defined table cell.
		/// </summary>
		/// <param name="row">One-based row index.</param>
		/// <param name="col">One-based column index.</param>
		/// <param name="value">New value.</param>
		public bool SetValue(int row, int col, double value)
		{
			if (row < 1 || row > HorizontalSeries.Values.Count || col < 1 || col > VerticalSeries.Count + 1)
				return false;

			if (col == 1)
			{ // it's horiz serie value
				// Returns true only when the stored value actually changes, so callers can skip
				// change handling for an identical entry.
				if (HorizontalSeries.Values[row - 1] != value)
				{
					HorizontalSeries.Values[row - 1] = value;
					return true;
				}
			}
			else
			{
				if (VerticalSeries[col - 2].Values[row - 1] != value)
				{
					VerticalSeries[col - 2].Values[row - 1] = value;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets new value with defined unit to the defined table cell.
		/// </summary>
		/// <param name="row">One-based row index.</param>
		/// <param name="col">One-based column index.</param>
		/// <param name="value">New value.</param>
		/// <param name="unit">Unit of the value.</param>
		public bool SetValueInUnit(int row, int col, double value, string unit)
		{
			if (row < 1 || row > HorizontalSeries.Values.Count || col < 1 || col > VerticalSeries.Count + 1)
				return false;

			double v;

			if (col == 1)
			{ // it's horiz serie value
				// The value is converted into the series' unit before comparison, so an equal
				// value entered in another unit reports no change.
				v = UnitsConverter.Convert(HorizontalSeries.Quantity, unit, HorizontalSeries.Unit, value);
				if (HorizontalSeries.Values[row - 1] != v)
				{
					HorizontalSeries.Values[row - 1] = v;
					return true;
				}
			}
			else
			{
				AmFunctionSeries ser = VerticalSeries[col - 2];
				v = UnitsConverter.Convert(ser.Quantity, unit, ser.Unit, value);
				if (ser.Values[row - 1] != v)
				{
					ser.Values[row - 1] = v;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Move multiple predefined records up/down.
		/// </summary>
		/// <param name="rows">Rows on which we want to do moving.</param>
		/// <param name="moveUp">Indicates whether to move up (<see langword="true"/>) or down (<see langword="false"/>).</param>
		public void MoveRecords(IEnumerable<int> rows, bool moveUp)
		{
			// Moving up handles rows in ascending order and moving down in descending order, so
			// each row moves into a place that is already free before its neighbour moves.
			int[] rowsArray = moveUp ? rows.OrderBy(s => s).ToArray() : rows.OrderBy(s => -s).ToArray();

			for (int i = 0; i < rowsArray.Length; i++)
			{
				// prevSelected is the already updated position of the row handled just before, so
				// a block of adjacent rows stays together when the block hits the edge.
				int prevSelected = i == 0 ? -1 : rowsArray[i - 1];

				if (CanMoveRow(rowsArray[i], prevSelected, moveUp))
				{
					MoveRecord(rowsArray[i] - 1, moveUp);
					// Updates the stored row to its new position so that the next row's CanMoveRow
					// check sees where this row ended up.
					if (moveUp)
						rowsArray[i]--;
					else
						rowsArray[i]++;
				}
			}
		}

		/// <summary>
		/// Move single predefined record up/down.
		/// </summary>
		/// <param name="index">Index/row we want to move.</param>
		/// <param name="moveUp">Indicates whether to move up (<see langword="true"/>) or down (<see langword="false"/>).</param>
		public void MoveRecord(int index, bool moveUp)
		{
			// Index here is zero-based, unlike the one-based rows in MoveRecords; the first row
			// cannot move up and the last cannot move down.
			if (index <= 0 & moveUp || index >= HorizontalSeries.Values.Count - 1 && !moveUp)
				return;

			if (moveUp)
			{ // move upwards
				HorizontalSeries.Values.Swap(index, index - 1);
				foreach (AmFunctionVerticalSeries verSerie in VerticalSeries)
				{
					verSerie.Values.Swap(index, index - 1);
				}
			}
			else
			{ // move downwards
				HorizontalSeries.Values.Swap(index, index + 1);
				foreach (AmFunctionVerticalSeries verSerie in VerticalSeries)
				{
					verSerie.Values.Swap(index, index + 1);
				}
			}
		}

		/// <summary>
		/// Check if row can be moved.
		/// </summary>
		/// <param name="row">Index/row we want to check.</param>
		/// <param name="prevRow">Previous selected index/row. In multiple rows selection mode index/row be equal to row.</param>
		/// <param name="moveUp">Indicates whether to move up (<see langword="true"/>) or down (<see langword="false"/>).</param>
		public bool CanMoveRow(int row, int prevRow, bool moveUp)
		{
			if (prevRow < 0)
			{
				// selected is first or selected is last and we want to move it downwards
				if (moveUp && row == 1 || !moveUp && row == HorizontalSeries.Values.Count)
					return false;
			}
			else
			{
				// A row directly behind a row that could not move is blocked too, so it cannot
				// jump over its neighbour or swap with it.
				if (moveUp && row == prevRow + 1)
					return false;
				else if (!moveUp && row == prevRow - 1)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks and sets if the horizontal and all vertical series are monotone or not.
		/// </summary>
		public void CheckSimplicity()
		{
			HorizontalSeries.IsMonotone = checkSimplicityOfValues(HorizontalSeries.Values);
			foreach (AmFunctionVerticalSeries verSeries in VerticalSeries)
			{
				verSeries.IsMonotone = checkSimplicityOfValues(verSeries.Values);
			}
		}

		/// <summary>
		/// Checks if the function series are monotone.
		/// </summary>
		/// <param name="values">Values to check.</param>
		/// <returns></returns>
		private bool checkSimplicityOfValues(List<double> values)
		{
			// Two or fewer values always count as monotone, including an empty series, so no step
			// comparison is needed.
			if (values.Count <= 2)
				return true;

			// The direction is taken from the first step only; a zero first step counts as
			// decreasing, so a series starting with two equal values then fails on any rise.
			bool increasing = values[1] - values[0] > 0;

			for (int i = 0; i < values.Count - 1; i++)
			{
				// Every step must keep the sign of the first one strictly; a repeated value (zero
				// step) breaks monotonicity in either direction, e.g. 0;1;1 is not monotone.
				if (values[i + 1] - values[i] >= 0 && !increasing ||
					values[i + 1] - values[i] <= 0 && increasing)
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		/// <summary>
		/// Returns the first vertical series value at a fraction of the polyline's arc length in
		/// the x-y plane, not a fraction of the horizontal range.
		/// </summary>
		public double GetVerticalValueAt(double normalizedT)
		{
			if (normalizedT <= 0)
			{
				return VerticalSeries[0].Values.First();
			}
			if (normalizedT >= 1)
			{
				return VerticalSeries[0].Values.Last();
			}

			double length = 0;
			// First pass sums the total polyline length; the second pass needs it to turn
			// normalizedT into an absolute distance.
			for (int i = 1; i < HorizontalSeries.Values.Count; i++)
			{
				CcPoint3d start = new CcPoint3d(
					HorizontalSeries.Values[i - 1],
					VerticalSeries[0].Values[i - 1],
					0);
				CcPoint3d end = new CcPoint3d(
					HorizontalSeries.Values[i],
					VerticalSeries[0].Values[i]);
				length += (end - start).Length;
			}

			double progress = 0;
			for (int i = 1; i < HorizontalSeries.Values.Count; i++)
			{
				CcPoint3d start = new CcPoint3d(
					HorizontalSeries.Values[i - 1],
					VerticalSeries[0].Values[i - 1],
					0);
				CcPoint3d end = new CcPoint3d(
					HorizontalSeries.Values[i],
					VerticalSeries[0].Values[i]);
				double segmentLength = (end - start).Length;
				// Strict comparison moves a point lying exactly on a segment end into the next
				// segment; zero-length segments are skipped because their length adds nothing.
				if (progress + segmentLength > length * normalizedT)
				{
					// Fraction within the segment: with total length 10, normalizedT 0.35 and
					// progress 3 on a segment of length 2, t = (3.5 - 3) / 2 = 0.25.
					double t = (length * normalizedT - progress) / segmentLength;
					CcPoint3d result = start + (end - start) * t;
					return result.Y;
				}
				progress += segmentLength;
			}

			// Reached when rounding leaves the target just past the accumulated length, or when
			// there are fewer than two points.
			return VerticalSeries[0].Values.Last();
		}

		#region Convert
		/// <summary>
		/// Converts function from absolute format to multiplied-normalized format.
		/// </summary>
		public void ConvertToRelative()
		{
			if (!VerticalSeries.Any())
			{
				MessageLoggingCenter.Instance.ErrorMessage("Function does not contain any elements in vertical series");
				return;
			}
			if (IsMultipliedByConstant)
			{
				MessageLoggingCenter.Instance.ErrorMessage("Function is already multiplied by a constant.");
				return;
			}

			// max value in the vertical series
			double maxValue = VerticalSeries[0].Values.Aggregate((max, v) => Math.Abs(v) > Math.Abs(max) ? v : max);

			// Only the first vertical series is scaled; any further vertical series stay in
			// absolute values.
			FunctionConstant = maxValue;
			FunctionConstantUnit = VerticalSeries[0].Unit;
			IsMultipliedByConstant = true;

			// Division by the signed maximum leaves the largest-magnitude entry as exactly 1; an
			// all-zero series gives a zero constant and the division produces NaN values.
			for (int i = 0; i < VerticalSeries[0].Values.Count; i++)
				VerticalSeries[0].Values[i] /= maxValue;

			// The normalized values are dimensionless, so the unit moves to FunctionConstantUnit
			// and the series keeps an empty unit until ConvertToAbsolute restores it.
			VerticalSeries[0].Unit = ""; // it stays here!
		}

		/// <summary>
		/// Converts function from multiplied-normalized format to absolute format.
		/// </summary>
		public void ConvertToAbsolute()
		{
			if (!VerticalSeries.Any())
			{
				MessageLoggingCenter.Instance.ErrorMessage("Function does not contain any elements in vertical series");
				return;
			}
			if (!IsMultipliedByConstant)
			{
				MessageLoggingCenter.Instance.ErrorMessage("Function is not multiplied by a constant. Already absolute.");
				return;
			}

			// Multiplying by the stored constant reverses ConvertToRelative, e.g. -0.4 * -5 = 2,
			// restoring the first series.
			for (int i = 0; i < VerticalSeries[0].Values.Count; i++)
				VerticalSeries[0].Values[i] *= FunctionConstant;

			VerticalSeries[0].Unit = FunctionConstantUnit;

			// Resets the constant to 1 so that turning IsMultipliedByConstant on again without
			// ConvertToRelative leaves values unchanged.
			FunctionConstant = 1;
			FunctionConstantUnit = "";
			IsMultipliedByConstant = false;
		}
		#endregion

		#region Serialization
		private void writeFunctionSeries(XmlWriter writer, AmFunctionSeries series)
		{
			if (!string.IsNullOrWhiteSpace(series.Name))
				writer.WriteAttributeString("Name", series.Name);
			if (series is AmFunctionVerticalSeries)
			{
				var vseries = series as AmFunctionVerticalSeries;
				writer.WriteAttributeString("IsShown", vseries.IsShown.ToString());
				writer.WriteAttributeString("Color", vseries.Color.ToString());
			}
			if (!string.IsNullOrWhiteSpace(series.Unit))
				writer.WriteAttributeString("Unit", series.Unit);
			writer.WriteAttributeString("MustBeMonotone", series.MustBeMonotone.ToString());
			if (series.StandardRangesRule != null)
				writer.WriteAttributeString("StandardRange", series.StandardRangesRule.ToString());
			if (series.LimitRangesRule != null)
				writer.WriteAttributeString("LimitRange", series.LimitRangesRule.ToString());
			writer.WriteString(ConvertHelper.ToStringSeparatedBySemicolon(series.Values.ToArray()));
		}

		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute att = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);

			writer.WriteStartElement(att.Name);

			IProjectExtensions.Serialize(AsIProjectEntity, writer); // IProject's serialization

			writer.WriteAttributeString("FunctionType", FunctionType.ToString());

			// When the function is multiplied, the IsMultipliedByConstant attribute is omitted;
			// loading sets the flag again from the presence of FunctionConstant.
			if (IsMultipliedByConstant)
			{
				if (FunctionConstantUnit != null)
				{
					// The constant is written in user units along with its unit, and loading
					// converts it back with ConvertToDefaultUnits.
					writer.WriteAttributeString("FunctionConstant", UnitsConverter.ConvertToUserUnits(FunctionConstantUnit, FunctionConstant).ToInvariantString());
					writer.WriteAttributeString("FunctionConstantUnit", FunctionConstantUnit);
				}
				else
				{
					writer.WriteAttributeString("FunctionConstant", FunctionConstant.ToInvariantString());
				}
				writer.WriteAttributeString("IsDrawnMultipliedByConstant", IsDrawnMultipliedByConstant.ToString());
			}
			else
				writer.WriteAttributeString("IsMultipliedByConstant", IsMultipliedByConstant.ToString());

			writer.WriteAttributeString("CanChangeFunctionType", CanChangeFunctionType.ToString());

			writer.WriteAttributeString("IsDefinedByListOfCoords", IsDefinedByListOfCoords.ToString());
			if (!string.IsNullOrEmpty(Equation))
				writer.WriteAttributeString("Equation", Equation.ToString());
			writer.WriteAttributeString("EquationSamplesCount", EquationSamplesCount.ToString());
			if (!string.IsNullOrEmpty(EquationFrom))
				writer.WriteAttributeString("EquationFrom", EquationFrom.ToString());
			if (!string.IsNullOrEmpty(EquationTo))
				writer.WriteAttributeString("EquationTo", EquationTo.ToString());

			writer.WriteStartElement("HorizontalSeries");
			writeFunctionSeries(writer, HorizontalSeries);
			writer.WriteEndElement();

			foreach (AmFunctionVerticalSeries verSeries in VerticalSeries)
			{
				writer.WriteStartElement("VerticalSeries");
				writeFunctionSeries(writer, verSeries);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		private static AmFunction deserializeCommon(XElement element)
		{
			XAttribute att = element.Attribute("Name");
			if (att == null)
				throw new ArgumentException("Function attribute \"Name\" was not found.");
			AmFunction function = new AmFunction(att.Value);

			att = element.Attribute("FunctionType");
			if (att != null && ParserHelper.TryParse(att.Value, out AmFunctionType funcType, MessageDisplayType.MLCenter))
				function.FunctionType = funcType;

			att = element.Attribute("IsMultipliedByConstant");
			if (att != null && ParserHelper.TryParse(att.Value, out bool tmpIsInRelative, MessageDisplayType.MLCenter))
				function.IsMultipliedByConstant = tmpIsInRelative;

			// The unit is read before the constant so that the constant can be converted from the
			// unit it was saved in.
			att = element.Attribute("FunctionConstantUnit");
			if (att != null)
				function.FunctionConstantUnit = att.Value;

			// Any readable constant turns IsMultipliedByConstant on, whatever the
			// IsMultipliedByConstant attribute said.
			att = element.Attribute("FunctionConstant") ?? element.Attribute("FunctionMultiplier"); // "FunctionMultiplier" is backwards compatibility
			if (att != null && ParserHelper.TryParse(att.Value, out double constant, MessageDisplayType.MLCenter))
			{
				if (function.FunctionConstantUnit != null)
				{
					function.FunctionConstant = UnitsConverter.ConvertToDefaultUnits(function.FunctionConstantUnit, constant);
				}
				else
				{
					function.FunctionConstant = constant;
				}
				function.IsMultipliedByConstant = true;
			}

			att = element.Attribute("IsDrawnMultipliedByConstant");
			if (att != null && ParserHelper.TryParse(att.Value, out bool tmpIsDrawInRelative, MessageDisplayType.MLCenter))
				function.IsDrawnMultipliedByConstant = tmpIsDrawInRelative;

			att = element.Attribute("CanChangeFunctionType");
			if (att != null && ParserHelper.TryParse(att.Value, out bool tmpTypeSelectionEnabled, MessageDisplayType.MLCenter))
				function.CanChangeFunctionType = tmpTypeSelectionEnabled;

			att = element.Attribute("IsDefinedByListOfCoords");
			if (att != null && ParserHelper.TryParse(att.Value, out bool tmpIsSingleValue, MessageDisplayType.MLCenter))
				function.IsDefinedByListOfCoords = tmpIsSingleValue;

			att = element.Attribute("Equation");
			if (att != null)
				function.Equation = att.Value;

			att = element.Attribute("EquationSamplesCount");
			if (att != null && ParserHelper.TryParse(att.Value, out int equationSamplesCount, MessageDisplayType.MLCenter))
				function.EquationSamplesCount = equationSamplesCount;

			att = element.Attribute("EquationFrom");
			if (att != null)
				function.EquationFrom = att.Value;

			att = element.Attribute("EquationTo");
			if (att != null)
				function.EquationTo = att.Value;

			// The constructor adds a default vertical series, which must be removed so that only
			// loaded series remain.
			function.VerticalSeries.Clear(); // let be sure it is clear before we start adding deserialized/loaded vertical series

			int counterOfVertSeries = 1;
			foreach (var el in element.Elements())
			{
				bool isHoriz = el.Name.LocalName == "HorizontalSeries";
				bool isVert = el.Name.LocalName == "VerticalSeries";

				if (isHoriz || isVert)
				{
					att = el.Attribute("Name");
					string name = att != null ? att.Value : (isHoriz ? "Horizontal label" : "Vertical label " + counterOfVertSeries);

					// Each vertical series gets a zero-based index that follows its position in
					// the file, and is used for the fallback name.
					AmFunctionSeries fser = isVert ? new AmFunctionVerticalSeries(name, counterOfVertSeries - 1) : new AmFunctionSeries(name);
					if (isHoriz)
						function.HorizontalSeries.Name = name;

					if (isVert)
					{
						att = el.Attribute("IsShown");
						if (att != null && ParserHelper.TryParse(att.Value, out bool show, MessageDisplayType.MLCenter))
							(fser as AmFunctionVerticalSeries).IsShown = show;
						att = el.Attribute("Color");
						if (att != null && ParserHelper.TryParse(att.Value, out Color c, MessageDisplayType.MLCenter))
							(fser as AmFunctionVerticalSeries).Color = c;
					}

					att = el.Attribute("MustBeMonotone");
					if (att != null && ParserHelper.TryParse(att.Value, out bool monotone, MessageDisplayType.MLCenter))
						fser.MustBeMonotone = monotone;

					att = el.Attribute("Quantity");
					if (att != null)
						fser.Quantity = att.Value;

					// The unit overrides any Quantity attribute, since the quantity is derived
					// from the unit again.
					att = el.Attribute("Unit");
					if (att != null)
					{
						fser.Unit = att.Value;
						fser.Quantity = UnitsConverter.GetQuantityFor(fser.Unit);
					}

					att = el.Attribute("LimitRange");
					if (att != null)
						fser.LimitRangesRule = AtenaStudio.Common.Validation.Rule.DeserializeFromIntervals(att.Value);
					att = el.Attribute("StandardRange");
					if (att != null)
						fser.StandardRangesRule = AtenaStudio.Common.Validation.Rule.DeserializeFromIntervals(att.Value);

					// obsolete, only backwards-compatibility
					att = el.Attribute("RangeUnit");
					if (att != null)
					{
						string rangeUnit = att.Value;
						if (fser.LimitRangesRule != null)
							fser.LimitRangesRule = UnitsConverter.Convert(fser.Quantity, rangeUnit, fser.Unit, fser.LimitRangesRule);
						if (fser.StandardRangesRule != null)
							fser.StandardRangesRule = UnitsConverter.Convert(fser.Quantity, rangeUnit, fser.Unit, fser.StandardRangesRule);
					}
					string svalue = el.Value.RemoveEmptyLines();
					string[] svalues = svalue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

					foreach (string sval in svalues)
					{
						// Entries that cannot be parsed are logged and skipped, so the series can
						// end up shorter than the others.
						if (ParserHelper.TryParse(sval, out double val, MessageDisplayType.MLCenter))
							fser.Values.Add(val);
					}

					if (isVert)
					{
						function.VerticalSeries.Add(fser as AmFunctionVerticalSeries);
						counterOfVertSeries++;
					}
					else
						function.HorizontalSeries = fser;
				}
			}
			// IsMonotone is not saved; it is worked out again from the loaded values.
			function.CheckSimplicity();
			return function;
		}

		public static AmFunction DeserializeFromProject(XElement element)
		{
			// The project variant also restores the project entity attributes, which template
			// loading leaves out.
			AmFunction function = deserializeCommon(element);
			IProjectExtensions.DeserializeFrom(function.AsIProjectEntity, element);
			return function;
		}

		public static AmFunction DeserializeFromTemplate(XElement element)
		{
			return deserializeCommon(element);
		}
		#endregion

		protected override void SetRules()
		{
			base.SetRules();
			_rules.Append(AmFunctionConstants.Rules);
		}

		public AmFunction CreateClone(CloneTypes cloneType)
		{
			return new AmFunction(this, cloneType);
		}
	}
}
