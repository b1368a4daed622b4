/*
 * Backs a color-scale settings dialog for a post-processing scene: it keeps one editable working
 * color scale per result type, and every bound property reads and writes the working scale of the
 * currently chosen ResultType. At construction it builds four template scales for each result type
 * (absolute-only and negative-to-positive, each in linear and iso-area form). It also builds a
 * working scale seeded from the type and iso flag the post-process currently stores. Choosing a
 * standard scale type or toggling iso areas copies items from the matching template into the
 * working scale. ApplyChanges writes every working scale back to the post-process and the
 * structure toolbox, and Dispose detaches the color-change handlers that setup attached.
 * QuantityScale is a separate small notifying pair of a relative scale and a cut-plane quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using AtenaStudio.Graphics;
using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.ViewModel;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using System.IO;
    using RennoVex;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Forms;
using System.Linq.Expressions;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.ViewModel
{
	public class ColorScalePropertiesViewModel : ViewModelBase
	{
		private Project project;
		private PostProcessScene scene;
		private PostProcess postProcess;

		private ResultType resultType;

		/// <summary>
		/// Result types offered in the dialog; ApplyChanges walks this collection to decide which
		/// working scales are written back.
		/// </summary>
		public ObservableCollection<ResultType> AvailableResultTypes { get; private set; }
		/// <summary>
		/// Switching the result type changes which dictionary entry every other property reads, so
		/// all dependent properties are re-announced, not just this one.
		/// </summary>
		public ResultType ResultType
		{
			get => resultType;
			set
			{
				if (resultType != value)
				{
					resultType = value;

					updateColorScaleProperties();
					OnPropertyChanged(nameof(ResultType));
				}
			}
		}

		/// <summary>
		/// Working scales the dialog edits, keyed by result type; the four dictionaries below are
		/// read-only templates whose items are copied in when a standard type or iso mode is
		/// picked. None of them has an entry for ResultType.Other.
		/// </summary>
		private Dictionary<ResultType, ColorScale> selectedColorScale;
		private Dictionary<ResultType, ColorScale> standardColorScaleLinear;
		private Dictionary<ResultType, ColorScale> standardColorScaleIsoAreas;
		private Dictionary<ResultType, ColorScale> separatedByZeroColorScaleIsoAreas;
		private Dictionary<ResultType, ColorScale> separatedByZeroColorScaleLinear;

		public static ObservableCollection<ColorItem> StandardColors => ColorScale.StandardColors;

		public string Location => project.ProjectDirectory;

		/// <summary>
		/// Inclusive bounds for ThresholdNumber, enforced both by its setter and by the up/down
		/// commands' CanExecute.
		/// </summary>
		private const int thresholdsCountFrom = 5;
		private const int thresholdsCountTo = 50;
		public int[] AvailableNumberOfDecimals { get; private set; }
		public int[] AvailableMaxValueLength { get; private set; }

		public ColorScalePropertiesViewModel(PostProcessScene scene, Project project, ResultType? resultType)
		{
			this.project = project;
			this.scene = scene;
			this.postProcess = scene.PostProcessObject;

			AvailableColorScaleTypes = new ColorScaleTypes[]
			{
				ColorScaleTypes.Absolute_values_only,
				ColorScaleTypes.Negative_to_positive,
				ColorScaleTypes.User_defined
			};

			AvailableValueFormatTypes = HelperFunctions.GetValuesOfEnum<ValueFormatTypes>();
			AvailableValueAlignTypes = HelperFunctions.GetValuesOfEnum<ValueAlignTypes>();
			// Both arrays come out ascending: 3 to 10 decimals and 9 to 20 characters.
			AvailableNumberOfDecimals = new int[] { 3, 4, 5, 6, 7, 8, 9, 10 }.Distinct().OrderBy(x => x).ToArray();
			AvailableMaxValueLength = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 }.Distinct().OrderBy(x => x).ToArray();

			defaultColorsCommand = new RelayCommand(defaultColorsExecute);
			defaultValuesCommand = new RelayCommand(defaultValuesExecute);
			loadColorScaleCommand = new RelayCommand(loadColorScaleExecute);
			saveColorScaleCommand = new RelayCommand(saveColorScaleExecute);
			intervalNumberUpCommand = new RelayCommand(intervalNumberUpExecute, intervalNumberUpCanExecute);
			intervalNumberDownCommand = new RelayCommand(intervalNumberDownExecute, intervalNumberDownCanExecute);
			reverseColorsCommand = new RelayCommand(reverseColorsExecute);

			AvailableResultTypes = new ObservableCollection<ResultType>(
				HelperFunctions.GetValuesOfEnum<ResultType>(ResultType.Other));

			// The scale dictionaries do not exist yet here, so the constructor repeats the
			// property refresh after setupColorScales to let bindings read the built scales.
			ResultType = resultType ?? ResultType.Scalar;

			setupColorScales();
			updateColorScaleProperties();
		}

		public ValueFormatTypes[] AvailableValueFormatTypes { get; private set; }
		public ValueAlignTypes[] AvailableValueAlignTypes { get; private set; }

		public ValueFormatTypes ValueFormatType
		{
			get => selectedColorScale[resultType].ValueFormatType;
			set
			{
				if (selectedColorScale[resultType].ValueFormatType != value)
				{
					selectedColorScale[resultType].ValueFormatType = value;
					// ValuesPrecision is re-announced as well, so anything bound to it re-reads
					// the value after the format changes.
					OnPropertyChanged(nameof(ValuesPrecision));
					OnPropertyChanged(nameof(ValueFormatType));
				}
			}
		}

		public ValueAlignTypes ValueAlignType
		{
			get => selectedColorScale[resultType].ValueAlignType;
			set
			{
				if (selectedColorScale[resultType].ValueAlignType != value)
				{
					selectedColorScale[resultType].ValueAlignType = value;
					OnPropertyChanged(nameof(ValueAlignType));
				}
			}
		}

		public int ValuesPrecision
		{
			get => selectedColorScale[resultType].Precision;
			set
			{
				if (selectedColorScale[resultType].Precision != value)
				{
					selectedColorScale[resultType].Precision = value;
					// After a precision change the scale's in-between values are recomputed
					// through InterpolateValuesBetweenChecked.
					selectedColorScale[resultType].InterpolateValuesBetweenChecked();

					OnPropertyChanged(nameof(ValuesPrecision));
				}
			}
		}

		public System.Windows.Media.Color HighlightColor
		{
			get => selectedColorScale[resultType].HighlightColor;
			set
			{
				if (selectedColorScale[resultType].HighlightColor != value)
				{
					selectedColorScale[resultType].HighlightColor = value;
					OnPropertyChanged(nameof(HighlightColor));
				}
			}
		}

		public bool HighlightControlValues
		{
			get => selectedColorScale[resultType].HighlightControlValues;
			set
			{
				if (selectedColorScale[resultType].HighlightControlValues != value)
				{
					selectedColorScale[resultType].HighlightControlValues = value;
					OnPropertyChanged(nameof(HighlightControlValues));
				}
			}
		}
		
		public ColorScaleTypes[] AvailableColorScaleTypes { get; private set; }

		public ColorScaleTypes ColorScaleType
		{
			get { return selectedColorScale[resultType].ColorScaleType; }
			set
			{
				if (selectedColorScale[resultType].ColorScaleType != value)
				{
					// Leaving an edited user-defined scale needs confirmation. On cancel the
					// stored type is left unchanged, and the notification is posted to the
					// dispatcher rather than raised inline, so the bound selector re-reads the old
					// value only after the current binding update has finished.
					if (selectedColorScale[resultType].ColorScaleType == ColorScaleTypes.User_defined && selectedColorScale[resultType].WasChanged &&
						WindowManager.ReportMessage("Changes in User-defined color scale will be lost. Are you sure? ", "Changes loss", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
					{
						System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
						{
							OnPropertyChanged(nameof(ColorScaleType));
						}));
						return;
					}

					selectedColorScale[resultType].ColorScaleType = value;
					// The getter now returns the new type. User-defined keeps its current items,
					// while a standard type pulls items from its template for the current iso
					// mode.
					if (ColorScaleType != ColorScaleTypes.User_defined)
					{
						loadColorScaleItems(ColorScaleType, DrawIsoAreas);
					}

					updateColorScaleProperties();
				}
			}
		}

		public int ThresholdNumber
		{
			get => selectedColorScale[resultType].ThresholdNumber;
			set
			{
				if (selectedColorScale[resultType].ThresholdNumber != value)
				{
					// Values outside 5–50 are rejected with an error message and nothing changes;
					// for example 51 or 4 leave the old count in place.
					if (value < thresholdsCountFrom || value > thresholdsCountTo)
					{
						WindowManager.ReportMessage("Number of thresholds must lie in the interval <" + thresholdsCountFrom.ToString() +
							"; " + thresholdsCountTo.ToString() + ">. ", "Number of thresholds exceeds allowed boundary.", MessageBoxButtons.OK, MessageBoxIcon.Error);

						return;
					}
					else
					{
						if (selectedColorScale[resultType].ThresholdNumber != value)
						{
							selectedColorScale[resultType].ThresholdNumber = value;
							// No direct notification is raised here; the full refresh includes
							// ThresholdNumber and ColorScaleItems.
							updateColorScaleProperties();
						}
					}
				}
			}
		}
		public int SelectedColorScaleItemIndex
		{
			get => selectedColorScale[resultType].SelectedItemIndex;
			set
			{
				if (selectedColorScale[resultType].SelectedItemIndex != value)
				{
					selectedColorScale[resultType].SelectedItemIndex = value;
					OnPropertyChanged(nameof(SelectedColorScaleItemIndex));
				}
			}
		}
		
		public System.Windows.Media.Color AbsMaxColor
		{
			get => selectedColorScale[resultType].AbsMaxColor;
			set
			{
				if (selectedColorScale[resultType].AbsMaxColor != value)
				{
					selectedColorScale[resultType].AbsMaxColor = value;
					OnPropertyChanged(nameof(AbsMaxColor));
				}
			}
		}

		public System.Windows.Media.Color AbsMinColor
		{
			get => selectedColorScale[resultType].AbsMinColor;
			set
			{
				if (selectedColorScale[resultType].AbsMinColor != value)
				{
					selectedColorScale[resultType].AbsMinColor = value;
					OnPropertyChanged(nameof(AbsMinColor));
				}
			}
		}

		private RelayCommand defaultColorsCommand;
		private RelayCommand defaultValuesCommand;
		private RelayCommand loadColorScaleCommand;
		private RelayCommand saveColorScaleCommand;
		private RelayCommand intervalNumberUpCommand;
		private RelayCommand intervalNumberDownCommand;

		public RelayCommand LoadColorScaleCommand => loadColorScaleCommand;
		public RelayCommand SaveColorScaleCommand => saveColorScaleCommand;
		public RelayCommand DefaultColorsCommand => defaultColorsCommand;
		public RelayCommand DefaultValuesCommand => defaultValuesCommand;
		public RelayCommand IntervalNumberUpCommand => intervalNumberUpCommand;
		public RelayCommand IntervalNumberDownCommand => intervalNumberDownCommand;

        public ObservableCollection<ColorScaleItem> ColorScaleItems => selectedColorScale[resultType].RichColorScaleItems;

        public bool DrawIsoAreas
		{
			get => selectedColorScale[resultType].DrawIsoAreas;
			set
			{
				if (selectedColorScale[resultType].DrawIsoAreas != value)
				{
					// Template items are loaded before the flag is stored, so the new mode is
					// passed in explicitly rather than read from DrawIsoAreas, which still holds
					// the old value.
					if (ColorScaleType != ColorScaleTypes.User_defined)
					{
						loadColorScaleItems(ColorScaleType, value);
					}

					selectedColorScale[resultType].DrawIsoAreas = value;
					OnPropertyChanged(nameof(ColorScaleItems));
					OnPropertyChanged(nameof(DrawIsoAreas));
				}
			}
		}

		public bool AutoValuesPrecision
		{
			get => selectedColorScale[resultType].AutoPrecision;
			set
			{
				if (selectedColorScale[resultType].AutoPrecision != value)
				{
					selectedColorScale[resultType].AutoPrecision = value;
					OnPropertyChanged(nameof(AutoValuesPrecision));
					OnPropertyChanged(nameof(ValuesPrecision));
				}
			}
		}

		public bool UserDefinedColorScale => ColorScaleType == ColorScaleTypes.User_defined;

		public string Units => postProcess.GetCurrentResultValueUnitsString(ResultType.Scalar);
		public ICommand ReverseColorsCommand => reverseColorsCommand;
		public ObservableCollection<ColorItem> ActualColors => selectedColorScale[resultType].ActualColors;
		public string ActualColorsHeader => selectedColorScale[resultType].ActualColorsHeader;
		/// <summary>
		/// Writes each working scale's type and iso flag into the post-process and mirrors them
		/// into the structure toolbox, then stores the scale's settings. Other is skipped because
		/// the dictionaries have no entry for it.
		/// </summary>
		public void ApplyChanges()
		{
			foreach (var type in AvailableResultTypes)
			{
				if (type == ResultType.Other)
				{
					continue;
				}

				if (type == ResultType.Scalar)
				{
					postProcess.ScalarColorScaleType = selectedColorScale[type].ColorScaleType;
					postProcess.ScalarDrawIsoAreas = selectedColorScale[type].DrawIsoAreas;

					WindowManager.CurrentInstance.StructureToolboxViewModel.ScalarColorScaleType = postProcess.ScalarColorScaleType;
					WindowManager.CurrentInstance.StructureToolboxViewModel.ScalarDrawIsoAreas = postProcess.ScalarDrawIsoAreas;
				}

				else if (type == ResultType.Vector)
				{
					postProcess.VectorColorScaleType = selectedColorScale[type].ColorScaleType;
					postProcess.VectorDrawIsoAreas = selectedColorScale[type].DrawIsoAreas;

					WindowManager.CurrentInstance.StructureToolboxViewModel.VectorColorScaleType = postProcess.VectorColorScaleType;
					WindowManager.CurrentInstance.StructureToolboxViewModel.VectorDrawIsoAreas = postProcess.VectorDrawIsoAreas;
				}

				else if (type == ResultType.Tensor)
				{
					postProcess.TensorColorScaleType = selectedColorScale[type].ColorScaleType;
					postProcess.TensorDrawIsoAreas = selectedColorScale[type].DrawIsoAreas;

					WindowManager.CurrentInstance.StructureToolboxViewModel.TensorColorScaleType = postProcess.TensorColorScaleType;
					WindowManager.CurrentInstance.StructureToolboxViewModel.TensorDrawIsoAreas = postProcess.TensorDrawIsoAreas;
				}

				// A user-defined scale shown as iso areas is switched to linear mode just while
				// its items are converted to settings, then switched back, so the dialog keeps
				// showing iso areas after the settings are stored.
				bool wasDrawn = selectedColorScale[type].DrawIsoAreas && selectedColorScale[type].ColorScaleType == ColorScaleTypes.User_defined;
				if (wasDrawn)
				{
					selectedColorScale[type].toLinearMode(false);
				}

				selectedColorScale[type].ConvertColorScaleItemsToSettings();
				postProcess.SetColorScaleSettings(selectedColorScale[type].Settings);

				if (wasDrawn)
				{
					selectedColorScale[type].toIsoAreasMode(true);
				}
			}

			// The post-process values were just rewritten, so the two properties most tied to them
			// are re-announced.
			OnPropertyChanged(nameof(ColorScaleType));
			OnPropertyChanged(nameof(DrawIsoAreas));
		}

		private RelayCommand reverseColorsCommand;
		/// <summary>
		/// Rebuilds all five dictionaries. Each result type except Other gets four templates fixed
		/// by scale type and iso flag, plus a working scale created from whatever type and flag the
		/// post-process currently holds. Every scale's ColorChanged is hooked, so color edits
		/// refresh ActualColors whichever scale raised them.
		/// </summary>
		private void setupColorScales()
		{
			standardColorScaleLinear = new Dictionary<ResultType, ColorScale>();
			standardColorScaleIsoAreas = new Dictionary<ResultType, ColorScale>();
			separatedByZeroColorScaleLinear = new Dictionary<ResultType, ColorScale>();
			separatedByZeroColorScaleIsoAreas = new Dictionary<ResultType, ColorScale>();

			selectedColorScale = new Dictionary<ResultType, ColorScale>();

			foreach (ResultType type in HelperFunctions.GetValuesOfEnum<ResultType>())
			{
				if (type == ResultType.Other)
				{
					continue;
				}

				standardColorScaleLinear[type] = new ColorScale(postProcess.GetColorScaleSettings(type, ColorScaleTypes.Absolute_values_only, drawIsoAreas: false), true);
				standardColorScaleIsoAreas[type] = new ColorScale(postProcess.GetColorScaleSettings(type, ColorScaleTypes.Absolute_values_only, drawIsoAreas: true), true);
				separatedByZeroColorScaleLinear[type] = new ColorScale(postProcess.GetColorScaleSettings(type, ColorScaleTypes.Negative_to_positive, drawIsoAreas: false), true);
				separatedByZeroColorScaleIsoAreas[type] = new ColorScale(postProcess.GetColorScaleSettings(type, ColorScaleTypes.Negative_to_positive, drawIsoAreas: true), true);

				ColorScaleTypes colorScaleType;
				bool drawIsoAreas;
				getColorScaleTypeAndDrawIsoAreas(type, out colorScaleType, out drawIsoAreas);

				selectedColorScale[type] = new ColorScale(postProcess.GetColorScaleSettings(type, colorScaleType, drawIsoAreas), true);

				standardColorScaleLinear[type].ColorChanged += new Action(colorScale_ColorWasChanged);
				standardColorScaleIsoAreas[type].ColorChanged += new Action(colorScale_ColorWasChanged);
				separatedByZeroColorScaleLinear[type].ColorChanged += new Action(colorScale_ColorWasChanged);
				separatedByZeroColorScaleIsoAreas[type].ColorChanged += new Action(colorScale_ColorWasChanged);
				selectedColorScale[type].ColorChanged += new Action(colorScale_ColorWasChanged);
            }
		}

        /// <summary>
        /// Reads the stored scale type and iso flag for one result type; any type not listed falls
        /// back to absolute-only, linear.
        /// </summary>
        private void getColorScaleTypeAndDrawIsoAreas(ResultType resultType, out ColorScaleTypes colorScaleType, out bool drawIsoAreas)
		{
			colorScaleType = ColorScaleTypes.Absolute_values_only;
			drawIsoAreas = false;
            switch (resultType)
            {
                case ResultType.Scalar:
                    colorScaleType = postProcess.ScalarColorScaleType;
                    drawIsoAreas = postProcess.ScalarDrawIsoAreas;
                    break;
                case ResultType.Vector:
                    colorScaleType = postProcess.VectorColorScaleType;
                    drawIsoAreas = postProcess.VectorDrawIsoAreas;
                    break;
                case ResultType.Tensor:
                    colorScaleType = postProcess.TensorColorScaleType;
                    drawIsoAreas = postProcess.TensorDrawIsoAreas;
                    break;
            }
        }

		/// <summary>
		/// Re-announces every property that reads the working scale, for use after the result type,
		/// scale type, threshold count or whole scale object changes.
		/// </summary>
		private void updateColorScaleProperties()
		{
			OnPropertyChanged(() => ColorScaleItems);
			OnPropertyChanged(() => ColorScaleType);
			OnPropertyChanged(() => ThresholdNumber);
			OnPropertyChanged(() => HighlightColor);
			OnPropertyChanged(() => AutoValuesPrecision);
			OnPropertyChanged(() => ValuesPrecision);
			OnPropertyChanged(() => HighlightControlValues);
			OnPropertyChanged(() => ValueFormatType);
			OnPropertyChanged(() => ValueAlignType);
			OnPropertyChanged(() => AbsMaxColor);
			OnPropertyChanged(() => AbsMinColor);
			OnPropertyChanged(() => UserDefinedColorScale);
			OnPropertyChanged(() => DrawIsoAreas);
        }

		#region Command actions
        /// <summary>
        /// Goes through the ThresholdNumber setter, so the range check and the refresh both apply.
        /// </summary>
        private void intervalNumberUpExecute(object param)
		{
			ThresholdNumber++;
        }

		private void intervalNumberDownExecute(object param)
		{
			ThresholdNumber--;
        }

		/// <summary>
		/// Disables the up command at 50 and the down command at 5, keeping the buttons within the
		/// setter's accepted range.
		/// </summary>
		private bool intervalNumberUpCanExecute(object param)
		{
			return ThresholdNumber < thresholdsCountTo;
		}

		private bool intervalNumberDownCanExecute(object param)
		{
			return ThresholdNumber > thresholdsCountFrom;
		}

		private void defaultValuesExecute(object param)
		{
            selectedColorScale[ResultType].ToDefaultValues();
        }

		/// <summary>
		/// Restores the default colors, then pushes them into the color pickers so the editors show
		/// them.
		/// </summary>
		private void defaultColorsExecute(object param)
		{
			selectedColorScale[ResultType].ToDefaultColors();
			selectedColorScale[ResultType].UpdateColorsInColorPickers();
		}

		private void reverseColorsExecute(object param)
		{
			selectedColorScale[ResultType].ReverseColorsOrder();
		}

		/// <summary>
		/// A file chosen directly inside the project directory is passed to LoadFromFile as its
		/// bare name; one in a subfolder or elsewhere is passed as its full path. A cancelled
		/// dialog leaves the name empty and nothing is loaded.
		/// </summary>
		private void loadColorScaleExecute(object param)
		{
			string fileName = "";
			var fileDialog = new Microsoft.Win32.OpenFileDialog();
			fileDialog.Filter = string.Format("AtenaStudio Color Scale (*{0})|*{0}|All files (*.*)|*.*", Project.ColorScaleFileExtension);
			if (Directory.Exists(Location))
			{
				fileDialog.InitialDirectory = Location;
			}
			if (fileDialog.ShowDialog() == true)
			{
				if (project.ProjectDirectory == Path.GetDirectoryName(fileDialog.FileName))
				{
					fileName = Path.GetFileName(fileDialog.FileName);
				}
				else
				{
					fileName = fileDialog.FileName;
				}
			}

			if (fileName.CompareTo("") != 0)
			{
                ColorScale colorScale;
                // On a file that fails to load, a warning is shown and the current working scale
                // stays in place.
                if (!ColorScale.LoadFromFile(fileName, out colorScale, ResultType))
                {
                    WindowManager.ReportMessage(
                        "Color scale file has invalid format." + Environment.NewLine +
                        "Color scale was not loaded properly.",
                        "XML Exception while loading color scale file",
                        MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    return;
                }

                colorScale.UpdateColorRelativePositions();
                colorScale.UpdateValueRelativePositions();

                // The handler is moved from the old scale to the loaded one, so the replaced scale
                // no longer refreshes ActualColors and Dispose detaches the handler from the scale
                // that actually holds it.
                selectedColorScale[ResultType].ColorChanged -= new Action(colorScale_ColorWasChanged);
                selectedColorScale[ResultType] = colorScale;
                selectedColorScale[ResultType].ColorChanged += new Action(colorScale_ColorWasChanged);
                selectedColorScale[ResultType].UpdateColorsInColorPickers();
                updateColorScaleProperties();
			}
		}

		/// <summary>
		/// Uses the same naming rule as loading: bare name inside the project directory, full path
		/// otherwise, nothing on cancel.
		/// </summary>
		private void saveColorScaleExecute(object param)
		{
			string fileName = "";
			var fileDialog = new Microsoft.Win32.SaveFileDialog();
			fileDialog.Filter = string.Format("AtenaStudio Color Scale (*{0})|*{0}|All files (*.*)|*.*", Project.ColorScaleFileExtension);
			if (Directory.Exists(Location))
			{
				fileDialog.InitialDirectory = Location;
			}
			if (fileDialog.ShowDialog() == true)
			{
				if (project.ProjectDirectory == Path.GetDirectoryName(fileDialog.FileName))
				{
					fileName = Path.GetFileName(fileDialog.FileName);
				}
				else
				{
					fileName = fileDialog.FileName;
				}
			}

			if (fileName != "")
			{
				selectedColorScale[ResultType].SaveToFile(fileName);
			}
		}
		#endregion

		/// <summary>
		/// Copies items and default min/max colors from the template matching the scale type and
		/// iso flag into the current working scale. User_defined has no template, so the call then
		/// changes nothing.
		/// </summary>
		private void loadColorScaleItems(ColorScaleTypes type, bool drawIsoAreas)
		{
			ColorScale colorScale = null;
            switch (type)
            {
                case ColorScaleTypes.Absolute_values_only:
					colorScale = drawIsoAreas ? standardColorScaleIsoAreas[resultType] : standardColorScaleLinear[resultType];
					break;
                case ColorScaleTypes.Negative_to_positive:
                    colorScale = drawIsoAreas ? separatedByZeroColorScaleIsoAreas[resultType] : separatedByZeroColorScaleLinear[resultType];
                    break;
            }

			if (colorScale != null)
			{
				selectedColorScale[ResultType].ReplaceColorScaleItems(colorScale.ColorScaleItems, colorScale.DefaultAbsMinColor,
					colorScale.DefaultAbsMaxColor);
				selectedColorScale[ResultType].UpdateValuesAsText();
			}
		}
		/// <summary>
		/// Shared handler for every scale's ColorChanged event.
		/// </summary>
		private void colorScale_ColorWasChanged()
		{
			OnPropertyChanged(() => ActualColors);
		}

		/// <summary>
		/// Each removal uses a new delegate instance; it still detaches the handler because
		/// delegates compare equal by target and method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			foreach (ResultType type in HelperFunctions.GetValuesOfEnum<ResultType>(ResultType.Other))
			{
				standardColorScaleLinear[type].ColorChanged -= new Action(colorScale_ColorWasChanged);
				standardColorScaleIsoAreas[type].ColorChanged -= new Action(colorScale_ColorWasChanged);
				separatedByZeroColorScaleLinear[type].ColorChanged -= new Action(colorScale_ColorWasChanged);
				separatedByZeroColorScaleIsoAreas[type].ColorChanged -= new Action(colorScale_ColorWasChanged);
				selectedColorScale[type].ColorChanged -= new Action(colorScale_ColorWasChanged);
			}

			base.Dispose(disposing);
		}
	}
	/// <summary>
	/// Holds a relative scale factor and a cut-plane quantity, raising a change notification only
	/// when a value actually differs.
	/// </summary>
	public class QuantityScale : ViewModelBase
	{
		public QuantityScale(double relativeScale, IntegratedQuantitiesOnCutPlane quantity)
		{
			this.relativeScale = relativeScale;
			this.quantity = quantity;
		}

		private double relativeScale;
		public double RelativeScale
		{
			get => relativeScale;
			set
			{
				if (relativeScale != value)
				{
					relativeScale = value;

					OnPropertyChanged(nameof(RelativeScale));
				}
			}
		}

		private IntegratedQuantitiesOnCutPlane quantity;
		public IntegratedQuantitiesOnCutPlane Quantity
		{
			get => quantity;
			set
			{
				if (quantity != value)
				{
					quantity = value;

					OnPropertyChanged(nameof(Quantity));
				}
			}
		}
    }
}
