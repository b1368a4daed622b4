/*
 * Loads the tensor display settings of a scene's post-process object into bindable properties,
 * lets the UI edit them, and writes them back on request. The constructor stores the scene, its
 * post-process object and the parent view model, builds the option lists and commands, then calls
 * setupProperties to load the current values. Edits change only this view model's fields and raise
 * change notifications; the post-process object is not touched until ApplyChanges copies every
 * edited value back. ApplyChanges also mirrors the colors and label settings into the structure
 * toolbox view model when one exists. Turning on "show all tensors" or "show all values" resets
 * the matching range to the post-process true bounds.
 */
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.ViewModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using RennoVex;
using System;
using System.Linq;
using System.Windows.Input;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Edits stay local until ApplyChanges is called, so discarding the view model without calling
    /// it leaves the post-process settings unchanged.
    /// </summary>
    public class TensorPropertiesViewModel : ViewModelBase
    {
        #region Private Members

        private Project project;
        private PostProcessScene scene;
        /// <summary>
        /// Read once at construction. setupProperties loads from it, ApplyChanges writes to it, and
        /// the "all" toggles and the true-bound properties read the true min and max from it.
        /// </summary>
        private PostProcess postProcess;
        /// <summary>
        /// Used only by the edit-color-scale command to switch the parent's tab and result type.
        /// </summary>
        private StructurePropertiesViewModel parentViewModel;

        /// <summary>
        /// The backing fields below hold the edited values between setupProperties and
        /// ApplyChanges.
        /// </summary>
        private float tensorLineWidthValue;
        private System.Windows.Media.Color tensorPositiveColor;
        private System.Windows.Media.Color tensorNegativeColor;
        private double tensorShowTensorsMin;
        private double tensorShowTensorsMax;
        private double tensorLengthScale;
        private bool isShownTensorLabels;
        private bool isShownAllTensorValues;
        private double tensorShowValuesMinRange;
        private double tensorShowValuesMaxRange;
        private bool isShownAllTensors;
        /// <summary>
        /// Kept between 0 and 20 by the precision commands' can-execute checks, but the property
        /// setter itself does not clamp.
        /// </summary>
        private int tensorValuePrecision;
        private ValueFormatTypes tensorValueFormat;
        private RelayCommand tensorValuePrecisionDownCommand;
        private RelayCommand tensorValuePrecisionUpCommand;
        private bool isShownTensorMinMaxValues;
        /// <summary>
        /// Backs the public TensorMinMaxValuesCount property even though the field name differs.
        /// </summary>
        private int tensorLargestValuesCount;
        private bool isShownTensorValuesRange;
        private RelayCommand tensorLargestValuesCountUpCommand;
        private RelayCommand tensorLargestValuesCountDownCommand;
        private double tensorArrowScale;
        private bool tensorShowTensorsInverse;
        private bool tensorShowValuesInverse;
        private bool useOnlyTwoColors;
        private RelayCommand editColorScaleCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The scene must be non-null because its PostProcessObject is read immediately. The
        /// commands are created before setupProperties runs, so they exist before any property
        /// notification reaches a binding.
        /// </summary>
        public TensorPropertiesViewModel(PostProcessScene scene, Project project, StructurePropertiesViewModel parentViewModel)
        {
            // Get objects
            this.project = project;
            this.scene = scene;
            // The post-process reference is captured once; if the scene later exposes a different
            // object, this view model keeps using the old one.
            this.postProcess = scene.PostProcessObject;
            this.parentViewModel = parentViewModel;

            // Get available tensor line width values
            AvailableTensorLineWidthValues = new float[] { 1.0f, 2.0f, 3.0f, 4.0f, 6.0f, 8.0f, 10.0f, 15.0f, postProcess.TensorLineWidth }
                .Distinct().OrderBy(x => x).ToArray();

            // Format types for tensor labels
            AvailableTensorLabelFormatTypes = HelperFunctions.GetValuesOfEnum<ValueFormatTypes>();

            // Define commands
            tensorValuePrecisionUpCommand = new RelayCommand(tensorValuePrecisionUpExecute, tensorValuePrecisionUpCanExecute);
            tensorValuePrecisionDownCommand = new RelayCommand(tensorValuePrecisionDownExecute, tensorValuePrecisionDownCanExecute);
            // The up command's can-execute check always returns true, so the count has no upper
            // limit from the UI.
            tensorLargestValuesCountUpCommand = new RelayCommand(tensorLargestValuesCountUpExecute, tensorLargestValuesCountUpBoolExecute);
            tensorLargestValuesCountDownCommand = new RelayCommand(tensorLargestValuesCountDownExecute, tensorLargestValuesCountDownCanExecute);
            // No can-execute delegate is given, so this command has no guard condition of its own.
            editColorScaleCommand = new RelayCommand(editColorScaleExecute);

            // Load tensor properties
            setupProperties();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Static pass-through to the color scale's standard color list, shared by every instance,
        /// for the color pickers' palette.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<Xceed.Wpf.Toolkit.ColorItem> StandardColors
        {
            get
            {
                return AtenaStudio.Graphics.ColorScale.ColorScale.StandardColors;
            }
        }

        /// <summary>
        /// Changed by the up/down commands one step at a time. Values loaded from the post-process
        /// object are taken as they are, even outside 0..20.
        /// </summary>
        public int TensorValuePrecision
        {
            get
            {
                return tensorValuePrecision;
            }
            set
            {
                // Each setter compares before assigning, so setting the same value raises no
                // PropertyChanged and bindings are not refreshed needlessly.
                if (tensorValuePrecision != value)
                {
                    tensorValuePrecision = value;
                    OnPropertyChanged("TensorValuePrecision");
                }
            }
        }

        public ValueFormatTypes TensorValueFormat
        {
            get
            {
                return tensorValueFormat;
            }
            set
            {
                if (tensorValueFormat != value)
                {
                    tensorValueFormat = value;
                    OnPropertyChanged("TensorValueFormat");
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor from every value of ValueFormatTypes. TensorValueFormat
        /// is expected to hold one of these values.
        /// </summary>
        public ValueFormatTypes[] AvailableTensorLabelFormatTypes { get; private set; }

        /// <summary>
        /// The fixed widths plus the current post-process width, de-duplicated and sorted, so the
        /// loaded width is always offered. For example, a width of 5 gives 1, 2, 3, 4, 5, 6, 8, 10,
        /// 15, while a width of 4 adds nothing new.
        /// </summary>
        public float[] AvailableTensorLineWidthValues { get; private set; }

        public float TensorLineWidthValue
        {
            get
            {
                return tensorLineWidthValue;
            }
            set
            {
                if (tensorLineWidthValue != value)
                {
                    tensorLineWidthValue = value;
                    OnPropertyChanged("TensorLineWidthValue");
                }
            }
        }

        public bool UseOnlyTwoColors
        {
            get
            {
                return useOnlyTwoColors;
            }
            set
            {
                if (useOnlyTwoColors != value)
                {
                    useOnlyTwoColors = value;
                    OnPropertyChanged("UseOnlyTwoColors");
                }
            }
        }

        public System.Windows.Media.Color TensorPositiveColor
        {
            get
            {
                return tensorPositiveColor;
            }
            set
            {
                if (tensorPositiveColor != value)
                {
                    tensorPositiveColor = value;
                    OnPropertyChanged("TensorPositiveColor");
                }
            }
        }

        public System.Windows.Media.Color TensorNegativeColor
        {
            get
            {
                return tensorNegativeColor;
            }
            set
            {
                if (tensorNegativeColor != value)
                {
                    tensorNegativeColor = value;
                    OnPropertyChanged("TensorNegativeColor");
                }
            }
        }

        /// <summary>
        /// Switching on also overwrites the tensor min and max with the true bounds. Switching off
        /// keeps whatever min and max were last set.
        /// </summary>
        public bool IsShownAllTensors
        {
            get
            {
                return isShownAllTensors;
            }
            set
            {
                if (isShownAllTensors != value)
                {
                    isShownAllTensors = value;

                    // We are changing this to all tensors - automatically set max and min
                    if (isShownAllTensors)
                    {
                        // Assigned through the properties rather than the fields so the min and
                        // max bindings receive change notifications.
                        TensorShowTensorsMin = postProcess.TensorShowTensorsTrueMin;
                        TensorShowTensorsMax = postProcess.TensorShowTensorsTrueMax;
                    }

                    // Raised after the range update, so listeners reacting to this flag already
                    // see the new min and max.
                    OnPropertyChanged("IsShownAllTensors");
                }
            }
        }

        /// <summary>
        /// No check keeps this at or below TensorShowTensorsMax; ApplyChanges writes both exactly
        /// as they are.
        /// </summary>
        public double TensorShowTensorsMin
        {
            get
            {
                return tensorShowTensorsMin;
            }
            set
            {
                if (tensorShowTensorsMin != value)
                {
                    tensorShowTensorsMin = value;
                    OnPropertyChanged("TensorShowTensorsMin");
                }
            }
        }

        public double TensorShowTensorsMax
        {
            get
            {
                return tensorShowTensorsMax;
            }
            set
            {
                if (tensorShowTensorsMax != value)
                {
                    tensorShowTensorsMax = value;
                    OnPropertyChanged("TensorShowTensorsMax");
                }
            }
        }

        /// <summary>
        /// Read live from the post-process object with no change notification, so a binding shows
        /// the value from its last refresh.
        /// </summary>
        public double TensorShowTensorsTrueMax
        {
            get
            {
                return postProcess.TensorShowTensorsTrueMax;
            }
        }

        /// <summary>
        /// Lower counterpart of TensorShowTensorsTrueMax, with the same live read and no
        /// notification.
        /// </summary>
        public double TensorShowTensorsTrueMin
        {
            get
            {
                return postProcess.TensorShowTensorsTrueMin;
            }
        }

        public bool TensorShowTensorsInverse
        {
            get
            {
                return tensorShowTensorsInverse;
            }
            set
            {
                if (tensorShowTensorsInverse != value)
                {
                    tensorShowTensorsInverse = value;
                    OnPropertyChanged("TensorShowTensorsInverse");
                }
            }
        }

        public double TensorLengthScale
        {
            get
            {
                return tensorLengthScale;
            }
            set
            {
                if (tensorLengthScale != value)
                {
                    tensorLengthScale = value;
                    OnPropertyChanged("TensorLengthScale");
                }
            }
        }

        public double TensorArrowScale
        {
            get
            {
                return tensorArrowScale;
            }
            set
            {
                if (tensorArrowScale != value)
                {
                    tensorArrowScale = value;
                    OnPropertyChanged("TensorArrowScale");
                }
            }
        }

        public bool IsShownTensorLabels
        {
            get
            {
                return isShownTensorLabels;
            }
            set
            {
                if (isShownTensorLabels != value)
                {
                    isShownTensorLabels = value;
                    OnPropertyChanged("IsShownTensorLabels");
                }
            }
        }

        /// <summary>
        /// Like IsShownAllTensors, switching on resets the value-label range to the true bounds,
        /// and switching off leaves the range as it was.
        /// </summary>
        public bool IsShownAllTensorValues
        {
            get
            {
                return isShownAllTensorValues;
            }
            set
            {
                if (isShownAllTensorValues != value)
                {
                    isShownAllTensorValues = value;

                    // We are changing this to all tensors - automatically set max and min
                    if (isShownAllTensorValues)
                    {
                        // The label range uses the same true tensor bounds as the tensor
                        // visibility range; there are no separate true bounds for values.
                        TensorShowValuesMinRange = postProcess.TensorShowTensorsTrueMin;
                        TensorShowValuesMaxRange = postProcess.TensorShowTensorsTrueMax;
                    }

                    OnPropertyChanged("IsShownAllTensorValues");
                }
            }
        }

        public double TensorShowValuesMinRange
        {
            get
            {
                return tensorShowValuesMinRange;
            }
            set
            {
                if (tensorShowValuesMinRange != value)
                {
                    tensorShowValuesMinRange = value;
                    OnPropertyChanged("TensorShowValuesMinRange");
                }
            }
        }

        public double TensorShowValuesMaxRange
        {
            get
            {
                return tensorShowValuesMaxRange;
            }
            set
            {
                if (tensorShowValuesMaxRange != value)
                {
                    tensorShowValuesMaxRange = value;
                    OnPropertyChanged("TensorShowValuesMaxRange");
                }
            }
        }

        public bool TensorShowValuesInverse
        {
            get
            {
                return tensorShowValuesInverse;
            }
            set
            {
                if (tensorShowValuesInverse != value)
                {
                    tensorShowValuesInverse = value;
                    OnPropertyChanged("TensorShowValuesInverse");
                }
            }
        }

        /// <summary>
        /// The command's can-execute check stops the precision from going below 0.
        /// </summary>
        public ICommand TensorValuePrecisionDownCommand
        {
            get
            {
                return tensorValuePrecisionDownCommand;
            }
        }

        public ICommand TensorValuePrecisionUpCommand
        {
            get
            {
                return tensorValuePrecisionUpCommand;
            }
        }

        public bool IsShownTensorMinMaxValues
        {
            get
            {
                return isShownTensorMinMaxValues;
            }
            set
            {
                if (isShownTensorMinMaxValues != value)
                {
                    isShownTensorMinMaxValues = value;
                    OnPropertyChanged("IsShownTensorMinMaxValues");
                }
            }
        }

        /// <summary>
        /// Stepped by the largest-values commands. The down command stops at 1, and the up command
        /// has no limit.
        /// </summary>
        public int TensorMinMaxValuesCount
        {
            get
            {
                return tensorLargestValuesCount;
            }
            set
            {
                if (tensorLargestValuesCount != value)
                {
                    tensorLargestValuesCount = value;
                    OnPropertyChanged("TensorMinMaxValuesCount");
                }
            }
        }

        public bool IsShownTensorValuesRange
        {
            get
            {
                return isShownTensorValuesRange;
            }
            set
            {
                if (isShownTensorValuesRange != value)
                {
                    isShownTensorValuesRange = value;
                    OnPropertyChanged("IsShownTensorValuesRange");
                }
            }
        }

        /// <summary>
        /// Always enabled, so each execution raises the count by one.
        /// </summary>
        public ICommand TensorLargestValuesCountUpCommand
        {
            get
            {
                return tensorLargestValuesCountUpCommand;
            }
        }

        public ICommand TensorLargestValuesCountDownCommand
        {
            get
            {
                return tensorLargestValuesCountDownCommand;
            }
        }

        /// <summary>
        /// Sends the user to the parent's color scale editor, set up for tensor results.
        /// </summary>
        public ICommand EditColorScaleCommand
        {
            get
            {
                return editColorScaleCommand;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Apply Changes
        /// </summary>
        public void ApplyChanges()
        {
            // Line Width
            postProcess.TensorLineWidth = TensorLineWidthValue;

            // Colors
            double[] tPositiveColor = HelperFunctions.ColorToArgb(TensorPositiveColor);
            // ColorToArgb returns the channels ordered alpha, red, green, blue, so indexes 0 to 3
            // map onto the four post-process color fields.
            postProcess.TensorPositiveAlpha = (float)tPositiveColor[0];
            postProcess.TensorPositiveRed = (float)tPositiveColor[1];
            postProcess.TensorPositiveGreen = (float)tPositiveColor[2];
            postProcess.TensorPositiveBlue = (float)tPositiveColor[3];

            // The negative color is split the same way as the positive color.
            double[] tNegativeColor = HelperFunctions.ColorToArgb(TensorNegativeColor);
            postProcess.TensorNegativeAlpha = (float)tNegativeColor[0];
            postProcess.TensorNegativeRed = (float)tNegativeColor[1];
            postProcess.TensorNegativeGreen = (float)tNegativeColor[2];
            postProcess.TensorNegativeBlue = (float)tNegativeColor[3];
            // Written before the min and max, but the stored min and max are the edited values
            // whatever this flag says. When the flag was switched on, they already equal the true
            // bounds.
            postProcess.TensorShowAllTensors = IsShownAllTensors;

            // Set Show Min / Max
            postProcess.TensorShowTensorsMin = TensorShowTensorsMin;
            // Written without ordering or clamping, so a min above the max reaches the
            // post-process object unchanged.
            postProcess.TensorShowTensorsMax = TensorShowTensorsMax;

            // Tensor length and arrow scale
            postProcess.TensorLengthScale = TensorLengthScale;
            postProcess.TensorArrowScale = TensorArrowScale;

            // Show tensor values
            postProcess.TensorShowLabels = IsShownTensorLabels;
            // Stored alongside the value range below, which holds the true bounds when this flag
            // was switched on in the editor.
            postProcess.TensorShowAllValues = IsShownAllTensorValues;

            // Range
            postProcess.TensorShowValuesMinRange = TensorShowValuesMinRange;
            // Like the tensor range, the value range is written with no check that min is at most
            // max.
            postProcess.TensorShowValuesMaxRange = TensorShowValuesMaxRange;

            // Value Format
            postProcess.TensorValueFormat = (int)TensorValueFormat;

            // Precision
            postProcess.TensorValuePrecision = TensorValuePrecision;

            // Max / Min and Range options
            postProcess.TensorShowMinMaxValues = IsShownTensorMinMaxValues;
            // Stored under the post-process name for the count, which this view model edits
            // through TensorMinMaxValuesCount.
            postProcess.TensorMinMaxValuesCount = TensorMinMaxValuesCount;
            postProcess.TensorShowValuesRange = IsShownTensorValuesRange;

            // Inverse display if we need to
            postProcess.TensorShowTensorsInverse = TensorShowTensorsInverse;
            postProcess.TensorShowValuesInverse = TensorShowValuesInverse;

            // Two colors only
            postProcess.TensorUseOnlyTwoColors = UseOnlyTwoColors;

            // Set data for Structure Toolbox
            if (UserInterface.WindowManager.CurrentInstance.StructureToolboxViewModel != null)
            {
                // When no structure toolbox view model exists, this block is skipped and only the
                // post-process object is updated. Otherwise the toolbox's two-color setting,
                // colors and label flag are set to match the values just applied.
                UserInterface.WindowManager.CurrentInstance.StructureToolboxViewModel.TensorUseOnlyTwoColors = UseOnlyTwoColors;
                UserInterface.WindowManager.CurrentInstance.StructureToolboxViewModel.TensorPositiveValueColor = TensorPositiveColor;
                UserInterface.WindowManager.CurrentInstance.StructureToolboxViewModel.TensorNegativeValueColor = TensorNegativeColor;
                UserInterface.WindowManager.CurrentInstance.StructureToolboxViewModel.TensorShowLabels = IsShownTensorLabels;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies every setting from the post-process object into the properties, going through the
        /// setters so bindings are notified. IsShownAllTensors and IsShownAllTensorValues are set
        /// before their ranges, so the ranges below can depend on them.
        /// </summary>
        private void setupProperties()
        {
            TensorLineWidthValue = postProcess.TensorLineWidth;
            // Rebuilds a WPF color from the four stored float channels, the reverse of the split
            // done in ApplyChanges.
            TensorPositiveColor = HelperFunctions.ArgbToColor(postProcess.TensorPositiveAlpha, postProcess.TensorPositiveRed,
                                           postProcess.TensorPositiveGreen, postProcess.TensorPositiveBlue);
            TensorNegativeColor = HelperFunctions.ArgbToColor(postProcess.TensorNegativeAlpha, postProcess.TensorNegativeRed,
                                           postProcess.TensorNegativeGreen, postProcess.TensorNegativeBlue);
            // If this is true, the setter has already copied the true bounds into min and max. The
            // next two lines assign the same values again, which the setters ignore.
            IsShownAllTensors = postProcess.TensorShowAllTensors;
            // When all tensors are shown, the stored min and max are replaced by the true bounds.
            // For example, a stored min of 2 and a true min of -5 loads as -5.
            TensorShowTensorsMin = IsShownAllTensors ? postProcess.TensorShowTensorsTrueMin : postProcess.TensorShowTensorsMin;
            TensorShowTensorsMax = IsShownAllTensors ? postProcess.TensorShowTensorsTrueMax : postProcess.TensorShowTensorsMax;
            TensorLengthScale = postProcess.TensorLengthScale;
            TensorArrowScale = postProcess.TensorArrowScale;

            IsShownTensorLabels = postProcess.TensorShowLabels;
            IsShownAllTensorValues = postProcess.TensorShowAllValues;
            // Same choice for the label range: with all values shown, the true tensor bounds
            // replace the stored label range.
            TensorShowValuesMinRange = IsShownAllTensorValues ? postProcess.TensorShowTensorsTrueMin : postProcess.TensorShowValuesMinRange;
            TensorShowValuesMaxRange = IsShownAllTensorValues ? postProcess.TensorShowTensorsTrueMax : postProcess.TensorShowValuesMaxRange;

            // The stored integer is cast straight to the enum without a range check, so an unknown
            // number becomes an unnamed enum value.
            TensorValueFormat = (ValueFormatTypes)postProcess.TensorValueFormat;

            TensorValuePrecision = postProcess.TensorValuePrecision;

            IsShownTensorMinMaxValues = postProcess.TensorShowMinMaxValues;
            TensorMinMaxValuesCount = postProcess.TensorMinMaxValuesCount;
            IsShownTensorValuesRange = postProcess.TensorShowValuesRange;

            TensorShowTensorsInverse = postProcess.TensorShowTensorsInverse;
            TensorShowValuesInverse = postProcess.TensorShowValuesInverse;

            UseOnlyTwoColors = postProcess.TensorUseOnlyTwoColors;
        }

        /// <summary>
        /// Moves the precision up by one through the property, which raises the change
        /// notification.
        /// </summary>
        private void tensorValuePrecisionUpExecute(object param)
        {
            TensorValuePrecision += 1;
        }

        private void tensorValuePrecisionDownExecute(object param)
        {
            // Moves the precision down by one through the property, which raises the change
            // notification.
            TensorValuePrecision -= 1;
        }

        /// <summary>
        /// Disables the up command once the precision reaches 20, so the commands cannot push it
        /// past 20.
        /// </summary>
        private bool tensorValuePrecisionUpCanExecute(object param)
        {
            return (TensorValuePrecision < 20);
        }

        private bool tensorValuePrecisionDownCanExecute(object param)
        {
            // Disables the down command at 0, so the commands cannot make the precision negative.
            return (TensorValuePrecision > 0);
        }

        private void tensorLargestValuesCountUpExecute(object param)
        {
            // Adds one to the count through the property, which raises the change notification.
            TensorMinMaxValuesCount += 1;
        }

        /// <summary>
        /// Always true, which leaves the up command permanently enabled.
        /// </summary>
        private bool tensorLargestValuesCountUpBoolExecute(object param)
        {
            return true;
        }

        private void tensorLargestValuesCountDownExecute(object param)
        {
            // Removes one from the count through the property, which raises the change
            // notification.
            TensorMinMaxValuesCount -= 1;
        }

        private bool tensorLargestValuesCountDownCanExecute(object param)
        { 
            // Disables the down command at 1 or less. For example, a count of 2 steps down to 1
            // and then the command turns off.
            return (TensorMinMaxValuesCount > 1);
        }

        private void editColorScaleExecute(object param)
        {
            // Sets the parent's selected tab index to 5, then sets the color scale view model's
            // result type to tensor results so that editor works on tensor data.
            parentViewModel.SelectedTabIndex = 5;
            parentViewModel.ColorScalePropertiesViewModel.ResultType = ResultType.Tensor;
        }

        #endregion
    }
}
