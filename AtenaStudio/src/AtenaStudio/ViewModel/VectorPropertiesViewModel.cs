/*
 * Keeps an editable copy of the vector display settings held by the scene's post-process object
 * and writes them back on request. The constructor stores the references, builds the option lists
 * and commands, and then calls setupProperties, which loads each setting through its public
 * setter. Bound controls change the backing fields through the setters, which raise
 * PropertyChanged only when the value actually differs. No shown member writes to the post-process
 * object except ApplyChanges, so edits stay pending until it runs. ApplyChanges also copies three
 * of the values to the structure toolbox view model when that view model exists.
 */
namespace AtenaStudio.ViewModel
{
    using AtenaStudio.Graphics;
    using AtenaStudio.Graphics.ColorScale;
    using AtenaStudio.ObjectModel;
    using AtenaStudio.UserInterface;
    using AtenaStudio.Utils;
    using RennoVex;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// A view model for the vector tab that the parent view model hosts. The commands and two of
    /// the setters change more than one value, so the order of the assignments matters wherever
    /// that is noted below.
    /// </summary>
    public class VectorPropertiesViewModel : ViewModelBase
    {
        private Project project;
        private PostProcessScene scene;
        /// <summary>
        /// The settings object from which setupProperties reads and to which ApplyChanges writes.
        /// It also supplies the true minimum and maximum that are used when the show-all flags are
        /// switched on.
        /// </summary>
        private PostProcess postProcess;
        /// <summary>
        /// Used only by editColorScaleExecute to move the parent view to another tab and to reach
        /// its colour scale view model.
        /// </summary>
        private StructurePropertiesViewModel parentViewModel;
        /// <summary>
        /// Each backing field from here to vectorArrowScale holds one pending setting, with a
        /// matching property on postProcess. The setters compare a new value against the field
        /// before they raise a notification.
        /// </summary>
        private float vectorLineWidthValue;
        private Color vectorValueColor;
        private double vectorShowVectorsMin;
        private double vectorShowVectorsMax;
        private bool vectorShowVectorsInverse;
        private double vectorLengthScale;
        private bool isShownVectorLabels;
        private bool isShownAllVectorValues;
        private double vectorShowValuesMinRange;
        private double vectorShowValuesMaxRange;
        private bool isShownAllVectors;
        private bool vectorShowValuesInverse;
        private int vectorValuePrecision;
        private ValueFormatTypes vectorValueFormat;
        /// <summary>
        /// The command fields are created once in the constructor and are exposed only as ICommand
        /// through read-only properties.
        /// </summary>
        private RelayCommand vectorValuePrecisionDownCommand;
        private RelayCommand vectorValuePrecisionUpCommand;
        private bool isShownVectorLargestValues;
        private int vectorLargestValuesCount;
        private bool isShownVectorValuesRange;
        private RelayCommand vectorLargestValuesCountUpCommand;
        private RelayCommand vectorLargestValuesCountDownCommand;
        private double vectorArrowScale;
        /// <summary>
        /// When true, the vectors use the single colour held in vectorValueColor rather than the
        /// colour scale.
        /// </summary>
        private bool useOnlyOneColor;
        private RelayCommand editColorScaleCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorPropertiesViewModel"/> class.
        /// </summary>
        /// <param name="scene">
        /// Scene.
        /// </param>
        /// <param name="project">
        /// Project.
        /// </param>
        /// <param name="parentViewModel">
        /// Parent model.
        /// </param>
        public VectorPropertiesViewModel(PostProcessScene scene, Project project, StructurePropertiesViewModel parentViewModel)
        {
            this.project = project;
            this.scene = scene;
            // Cached once from the scene. Every later read and write in this class goes to this
            // object, not back through the scene.
            this.postProcess = scene.PostProcessObject;
            this.parentViewModel = parentViewModel;

            // Line width values
            this.AvailableVectorLineWidthValues = new[] { 1f, 2f, 3f, 4f, 6f, 8f, 10f, 15f, this.postProcess.VectorLineWidth }.Distinct().OrderBy(x => x).ToArray();

            // Vector label formats
            this.AvailableVectorLabelFormatTypes = HelperFunctions.GetValuesOfEnum<ValueFormatTypes>();
            // The can-execute guards allow the up button while the precision is below 20 and the
            // down button while it is above 0. Used through the commands, the precision therefore
            // stays within 0 to 20.
            this.vectorValuePrecisionUpCommand = new RelayCommand(this.vectorValuePrecisionUpExecute, this.vectorValuePrecisionUpCanExecute);
            this.vectorValuePrecisionDownCommand = new RelayCommand(this.vectorValuePrecisionDownExecute, this.vectorValuePrecisionDownCanExecute);                        

            // The up guard always returns true, so the commands put no upper limit on the
            // largest-values count.
            this.vectorLargestValuesCountUpCommand = new RelayCommand(this.vectorLargestValuesCountUpExecute, this.vectorLargestValuesCountUpBoolExecute);
            this.vectorLargestValuesCountDownCommand = new RelayCommand(this.vectorLargestValuesCountDownExecute, this.vectorLargestValuesCountDownCanExecute);

            // This command is created without a can-execute delegate and is meant to be always
            // enabled.
            this.editColorScaleCommand = new RelayCommand(this.editColorScaleExecute);

            // This runs last, after every field the setters touch has been created. Each setter
            // raises PropertyChanged once as its field moves away from the default value.
            this.setupProperties();
        }

        /// <summary>
        /// Gets or sets precision of vector label values.
        /// </summary>
        public int VectorValuePrecision
        {
            get
            {
                return this.vectorValuePrecision;
            }

            // The setter does no range check. Only the precision commands keep the value within 0
            // to 20, so a binding that sets it directly can go outside that range.
            set
            {
                if (this.vectorValuePrecision != value)
                {
                    this.vectorValuePrecision = value;
                    this.OnPropertyChanged(nameof(this.VectorValuePrecision));
                }
            }
        }

        /// <summary>
        /// Gets or sets format of vector label values.
        /// </summary>
        public ValueFormatTypes VectorValueFormat
        {
            get
            {
                return this.vectorValueFormat;
            }

            set
            {
                if (this.vectorValueFormat != value)
                {
                    this.vectorValueFormat = value;
                    this.OnPropertyChanged(nameof(this.VectorValueFormat));
                }
            }
        }

        /// <summary>
        /// Gets available formats of vector labels.
        /// </summary>
        public ValueFormatTypes[] AvailableVectorLabelFormatTypes { get; private set; }

        /// <summary>
        /// Gets value for vector avaiable options of line width.
        /// </summary>
        public float[] AvailableVectorLineWidthValues { get; private set; }

        /// <summary>
        /// Gets value for vector line width.
        /// </summary>
        public float VectorLineWidthValue
        {
            get
            {
                return this.vectorLineWidthValue;
            }

            set
            {
                // An exact float comparison. Any value taken from AvailableVectorLineWidthValues
                // matches exactly, because the saved width itself was added to that list.
                if (this.vectorLineWidthValue != value)
                {
                    this.vectorLineWidthValue = value;
                    this.OnPropertyChanged(nameof(this.VectorLineWidthValue));
                }
            }
        }

        /// <summary>
        /// If true, one color for vectors is used
        /// </summary>
        public bool UseOnlyOneColor
        {
            get
            {
                return this.useOnlyOneColor;
            }

            set
            {
                if (this.useOnlyOneColor != value)
                {
                    this.useOnlyOneColor = value;
                    this.OnPropertyChanged(nameof(this.UseOnlyOneColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the single color of vectors.
        /// </summary>
        public Color VectorValueColor
        {
            get
            {
                return this.vectorValueColor;
            }

            set
            {
                if (this.vectorValueColor != value)
                {
                    this.vectorValueColor = value;
                    this.OnPropertyChanged(nameof(this.VectorValueColor));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether if the display of the vector visualization is limited by the value.
        /// </summary>
        public bool IsShownAllVectors
        {
            get
            {
                return this.isShownAllVectors;
            }

            // Turning the flag on resets the vector range to the true extremes, so every vector
            // falls inside it. Turning it off keeps the current range as a starting point. The min
            // and max notifications are raised before the notification for this flag.
            set
            {
                if (this.isShownAllVectors != value)
                {
                    this.isShownAllVectors = value;
                    if (this.isShownAllVectors)
                    {
                        this.VectorShowVectorsMin = this.postProcess.VectorShowVectorsTrueMin;
                        this.VectorShowVectorsMax = this.postProcess.VectorShowVectorsTrueMax;
                    }

                    this.OnPropertyChanged(nameof(this.IsShownAllVectors));
                }
            }
        }

        /// <summary>
        /// Gets or sets minimum value of shown vectors.
        /// </summary>
        public double VectorShowVectorsMin
        {
            get
            {
                return this.vectorShowVectorsMin;
            }

            // This setter does not compare the value with VectorShowVectorsMax or with the true
            // extremes. The min may therefore end up above the max, and the pair is written back
            // to postProcess as it stands.
            set
            {
                if (this.vectorShowVectorsMin != value)
                {
                    this.vectorShowVectorsMin = value;
                    this.OnPropertyChanged(nameof(this.VectorShowVectorsMin));
                }
            }
        }

        /// <summary>
        /// Gets or sets maximum value of shown vectors.
        /// </summary>
        public double VectorShowVectorsMax
        {
            get
            {
                return this.vectorShowVectorsMax;
            }

            set
            {
                if (this.vectorShowVectorsMax != value)
                {
                    this.vectorShowVectorsMax = value;
                    this.OnPropertyChanged(nameof(this.VectorShowVectorsMax));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether if A is orientation to (Min, Max) or not.
        /// When true, A is ouside (Min, Max)
        /// </summary>
        public bool VectorShowVectorsInverse
        {
            get
            {
                return this.vectorShowVectorsInverse;
            }

            // This flag is only stored here and written back in ApplyChanges. Whether the range is
            // treated as inclusive or exclusive is decided wherever postProcess consumes the
            // value.
            set
            {
                if (this.vectorShowVectorsInverse != value)
                {
                    this.vectorShowVectorsInverse = value;
                    this.OnPropertyChanged(nameof(this.VectorShowVectorsInverse));
                }
            }
        }

        /// <summary>
        /// Gets the true maximum vector value.
        /// </summary>
        public double VectorShowVectorsTrueMax
        {
            // A read-through to postProcess with no backing field and no change notification. A
            // binding sees the value as it was when it last read the property.
            get
            {
                return this.postProcess.VectorShowVectorsTrueMax;
            }
        }

        /// <summary>
        /// Gets the true minimum vector value.
        /// </summary>
        public double VectorShowVectorsTrueMin
        {
            get
            {
                return this.postProcess.VectorShowVectorsTrueMin;
            }
        }

        /// <summary>
        /// Gets value for vector scale by length.
        /// </summary>
        public double VectorLengthScale
        {
            get
            {
                return this.vectorLengthScale;
            }

            // No bounds check is made. The value is copied unchanged to
            // postProcess.VectorLengthScale in ApplyChanges.
            set
            {
                if (this.vectorLengthScale != value)
                {
                    this.vectorLengthScale = value;
                    this.OnPropertyChanged(nameof(this.VectorLengthScale));
                }
            }
        }

        /// <summary>
        /// Gets value for vector scale by size of arrow.
        /// </summary>
        public double VectorArrowScale
        {
            get
            {
                return this.vectorArrowScale;
            }

            set
            {
                if (this.vectorArrowScale != value)
                {
                    this.vectorArrowScale = value;
                    this.OnPropertyChanged(nameof(this.VectorArrowScale));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether if show label or not.
        /// </summary>
        public bool IsShownVectorLabels
        {
            get
            {
                return this.isShownVectorLabels;
            }

            set
            {
                if (this.isShownVectorLabels != value)
                {
                    this.isShownVectorLabels = value;
                    this.OnPropertyChanged(nameof(this.IsShownVectorLabels));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether labels of all vector values are shown or not.
        /// </summary>
        public bool IsShownAllVectorValues
        {
            get
            {
                return this.isShownAllVectorValues;
            }

            // This mirrors IsShownAllVectors, but for the label range. It takes the same vector
            // true extremes, so turning it on makes the label range span every vector value.
            set
            {
                if (this.isShownAllVectorValues != value)
                {
                    this.isShownAllVectorValues = value;
                    if (this.isShownAllVectorValues)
                    {
                        this.VectorShowValuesMinRange = this.postProcess.VectorShowVectorsTrueMin;
                        this.VectorShowValuesMaxRange = this.postProcess.VectorShowVectorsTrueMax;
                    }
                    this.OnPropertyChanged(nameof(this.IsShownAllVectorValues));
                }
            }
        }

        /// <summary>
        /// Gets value for range of labels based on the value.
        /// </summary>
        public double VectorShowValuesMinRange
        {
            get
            {
                return this.vectorShowValuesMinRange;
            }

            // Like the vector range, the label min and max are set independently of each other,
            // and no ordering between them is enforced.
            set
            {
                if (this.vectorShowValuesMinRange != value)
                {
                    this.vectorShowValuesMinRange = value;
                    this.OnPropertyChanged(nameof(this.VectorShowValuesMinRange));
                }
            }
        }

        /// <summary>
        /// Gets value for range of labels based on the value.
        /// </summary>
        public double VectorShowValuesMaxRange
        {
            get
            {
                return this.vectorShowValuesMaxRange;
            }

            set
            {
                if (this.vectorShowValuesMaxRange != value)
                {
                    this.vectorShowValuesMaxRange = value;
                    this.OnPropertyChanged(nameof(this.VectorShowValuesMaxRange));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether if A is orientation values to (Min, Max) or not.
        /// When true, A is ouside (Min, Max)
        /// </summary>
        public bool VectorShowValuesInverse
        {
            get
            {
                return this.vectorShowValuesInverse;
            }

            set
            {
                if (this.vectorShowValuesInverse != value)
                {
                    this.vectorShowValuesInverse = value;
                    this.OnPropertyChanged(nameof(this.VectorShowValuesInverse));
                }
            }
        }

        /// <summary>
        /// Gets down value precision command.
        /// </summary>
        public ICommand VectorValuePrecisionDownCommand
        {
            get
            {
                return this.vectorValuePrecisionDownCommand;
            }
        }

        /// <summary>
        /// Gets up value precision command.
        /// </summary>
        public ICommand VectorValuePrecisionUpCommand
        {
            get
            {
                return this.vectorValuePrecisionUpCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether labels of the largest vector values are shown or not.
        /// </summary>
        public bool IsShownVectorLargestValues
        {
            get
            {
                return this.isShownVectorLargestValues;
            }

            set
            {
                if (this.isShownVectorLargestValues != value)
                {
                    this.isShownVectorLargestValues = value;
                    this.OnPropertyChanged(nameof(this.IsShownVectorLargestValues));
                }
            }
        }

        /// <summary>
        /// Gets value for largest values count.
        /// </summary>
        public int VectorLargestValuesCount
        {
            get
            {
                return this.vectorLargestValuesCount;
            }

            // There is no lower or upper check here. Only the down command's guard stops the count
            // at 1.
            set
            {
                if (this.vectorLargestValuesCount != value)
                {
                    this.vectorLargestValuesCount = value;
                    this.OnPropertyChanged(nameof(this.VectorLargestValuesCount));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether labels are limited to the value range or not.
        /// </summary>
        public bool IsShownVectorValuesRange
        {
            get
            {
                return this.isShownVectorValuesRange;
            }

            set
            {
                if (this.isShownVectorValuesRange != value)
                {
                    this.isShownVectorValuesRange = value;
                    this.OnPropertyChanged(nameof(this.IsShownVectorValuesRange));
                }
            }
        }

        /// <summary>
        /// Gets up largest values count command.
        /// </summary>
        public ICommand VectorLargestValuesCountUpCommand
        {
            get
            {
                return this.vectorLargestValuesCountUpCommand;
            }
        }

        /// <summary>
        /// Gets down largest values count command.
        /// </summary>
        public ICommand VectorLargestValuesCountDownCommand
        {
            get
            {
                return this.vectorLargestValuesCountDownCommand;
            }
        }

        /// <summary>
        /// A static pass-through to the shared palette, so the colour picker offers the same
        /// standard colours as the colour scale.
        /// </summary>
        public static ObservableCollection<ColorItem> StandardColors => ColorScale.StandardColors;

        /// <summary>
        /// Gets color scale edit command.
        /// </summary>
        public ICommand EditColorScaleCommand
        {
            get
            {
                return this.editColorScaleCommand;
            }
        }

        /// <summary>
        /// This method applies changes to vector 
        /// </summary>
        public void ApplyChanges()
        {
            // ApplyChanges runs in the reverse direction to setupProperties. Each pending value is
            // copied to the matching postProcess property, and nothing is read back afterwards.
            this.postProcess.VectorLineWidth = this.VectorLineWidthValue;

            // The indexing shows that the array comes back in alpha, red, green, blue order. Each
            // channel is cast to float, and the matching ArgbToColor call in setupProperties turns
            // the four floats back into a Color.
            var colorArray = HelperFunctions.ColorToArgb(this.VectorValueColor);
            this.postProcess.VectorMonoAlpha = (float)colorArray[0];
            this.postProcess.VectorMonoRed = (float)colorArray[1];
            this.postProcess.VectorMonoGreen = (float)colorArray[2];
            this.postProcess.VectorMonoBlue = (float)colorArray[3];
            // The range min and max are written whatever the show-all flag is. When the flag was
            // switched on through its setter or by setupProperties, they equal the true extremes
            // at that moment.
            this.postProcess.VectorShowAllVectors = this.IsShownAllVectors;
            this.postProcess.VectorShowVectorsMin = this.VectorShowVectorsMin;
            this.postProcess.VectorShowVectorsMax = this.VectorShowVectorsMax;
            this.postProcess.VectorLengthScale = this.VectorLengthScale;
            this.postProcess.VectorArrowScale = this.VectorArrowScale;
            this.postProcess.VectorShowLabels = this.IsShownVectorLabels;
            this.postProcess.VectorShowAllValues = this.IsShownAllVectorValues;
            this.postProcess.VectorShowValuesMinRange = this.VectorShowValuesMinRange;
            this.postProcess.VectorShowValuesMaxRange = this.VectorShowValuesMaxRange;
            // The enum is stored as its int value, and setupProperties casts it back to
            // ValueFormatTypes when it loads.
            this.postProcess.VectorValueFormat = (int)this.VectorValueFormat;
            this.postProcess.VectorValuePrecision = this.VectorValuePrecision;
            this.postProcess.VectorShowLargestValues = this.IsShownVectorLargestValues;
            this.postProcess.VectorLargestValuesCount = this.VectorLargestValuesCount;
            this.postProcess.VectorShowValuesRange = this.IsShownVectorValuesRange;
            this.postProcess.VectorShowValuesInverse = this.VectorShowValuesInverse;
            this.postProcess.VectorShowVectorsInverse = this.VectorShowVectorsInverse;
            this.postProcess.VectorUseOnlyOneColor = this.UseOnlyOneColor;

            // The toolbox view model can be null, in which case only postProcess is updated. When
            // it is present, it receives just the label flag, the single-colour flag and the
            // colour.
            if (WindowManager.CurrentInstance.StructureToolboxViewModel != null)
            {
                WindowManager.CurrentInstance.StructureToolboxViewModel.VectorShowLabels = this.IsShownVectorLabels;
                WindowManager.CurrentInstance.StructureToolboxViewModel.VectorUseOnlyOneColor = this.UseOnlyOneColor;
                WindowManager.CurrentInstance.StructureToolboxViewModel.VectorValueColor = this.VectorValueColor;
            }
        }

        /// <summary>
        /// Loads the current postProcess values through the public setters. Setting
        /// IsShownAllVectors first matters, because the next two lines read it to decide between
        /// the true extremes and the saved range.
        /// </summary>
        private void setupProperties()
        {
            this.VectorLineWidthValue = this.postProcess.VectorLineWidth;
            this.VectorValueColor = HelperFunctions.ArgbToColor(
                this.postProcess.VectorMonoAlpha,
                this.postProcess.VectorMonoRed,
                this.postProcess.VectorMonoGreen,
                this.postProcess.VectorMonoBlue);
            // If this flag is true, the setter has already set the min and max to the true
            // extremes. The two following lines then assign the same values, and no further
            // notifications are raised.
            this.IsShownAllVectors = this.postProcess.VectorShowAllVectors;
            // Example: with show-all on, a true min of -3 and a saved min of 1, the min becomes
            // -3. With show-all off, the saved 1 is kept.
            this.VectorShowVectorsMin = this.IsShownAllVectors ? this.postProcess.VectorShowVectorsTrueMin : this.postProcess.VectorShowVectorsMin;
            this.VectorShowVectorsMax = this.IsShownAllVectors ? this.postProcess.VectorShowVectorsTrueMax : this.postProcess.VectorShowVectorsMax;
            this.VectorLengthScale = this.postProcess.VectorLengthScale;
            this.VectorArrowScale = this.postProcess.VectorArrowScale;
            this.IsShownVectorLabels = this.postProcess.VectorShowLabels;
            // This assignment must come before the next two lines, for the same reason as
            // IsShownAllVectors above: they read this flag.
            this.IsShownAllVectorValues = this.postProcess.VectorShowAllValues;
            // When all values are shown, the label range falls back to the vector true extremes.
            // No separate true range exists for labels.
            this.VectorShowValuesMinRange = this.IsShownAllVectorValues ? this.postProcess.VectorShowVectorsTrueMin : this.postProcess.VectorShowValuesMinRange;
            this.VectorShowValuesMaxRange = this.IsShownAllVectorValues ? this.postProcess.VectorShowVectorsTrueMax : this.postProcess.VectorShowValuesMaxRange;
            this.VectorValueFormat = (ValueFormatTypes)this.postProcess.VectorValueFormat;
            this.VectorValuePrecision = this.postProcess.VectorValuePrecision;
            this.IsShownVectorLargestValues = this.postProcess.VectorShowLargestValues;
            this.VectorLargestValuesCount = this.postProcess.VectorLargestValuesCount;
            this.IsShownVectorValuesRange = this.postProcess.VectorShowValuesRange;
            this.VectorShowValuesInverse = this.postProcess.VectorShowValuesInverse;
            this.VectorShowVectorsInverse = this.postProcess.VectorShowVectorsInverse;
            this.UseOnlyOneColor = this.postProcess.VectorUseOnlyOneColor;
        }

        private void vectorValuePrecisionUpExecute(object param)
        {
            // Going through the property rather than the field raises PropertyChanged for the new
            // value.
            this.VectorValuePrecision++;
        }

        private void vectorValuePrecisionDownExecute(object param)
        {
            this.VectorValuePrecision--;
        }

        private bool vectorValuePrecisionUpCanExecute(object param)
        {
            // The guard is true up to 19, so a single step can reach 20 but cannot go past it.
            return this.VectorValuePrecision < 20;
        }

        private bool vectorValuePrecisionDownCanExecute(object param)
        {
            // The guard allows a step down only from 1 or more, so the command never produces a
            // negative precision.
            return this.VectorValuePrecision > 0;
        }

        private void vectorLargestValuesCountUpExecute(object param)
        {
            this.VectorLargestValuesCount++;
        }

        private bool vectorLargestValuesCountUpBoolExecute(object param)
        {
            // The guard always returns true, so the up button stays enabled at any count.
            return true;
        }

        private void vectorLargestValuesCountDownExecute(object param)
        {
            this.VectorLargestValuesCount--;
        }

        private bool vectorLargestValuesCountDownCanExecute(object param)
        {
            // The guard is false once the count is 1, so the down button can never take the count
            // below 1.
            return this.VectorLargestValuesCount > 1;
        }

        /// <summary>
        /// Nothing is applied here. The method only moves the parent view to another tab and sets
        /// the colour scale's result type, and the vector edits stay pending until ApplyChanges.
        /// </summary>
        private void editColorScaleExecute(object param)
        {
            this.parentViewModel.SelectedTabIndex = 5;
            this.parentViewModel.ColorScalePropertiesViewModel.ResultType = ResultType.StaticColor;  // Static
        }
    }
}
