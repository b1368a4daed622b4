/*
 * Lets a dialog edit how diagrams along members are drawn without touching the scene until the
 * user confirms. The constructor takes the post-process object from the scene, builds the
 * line-width and label-format choice lists, creates the two precision commands and then calls
 * setupProperties. setupProperties copies each stored setting into private fields through the
 * notifying setters and builds the six per-quantity scales. Bound views read and change only those
 * fields. ApplyChanges then writes the fields back to the same post-process object, turning each
 * colour into three float channels, the format enum into an int and the quantity scales into six
 * separate values by index. Last, it mirrors the label and scale settings into the structure
 * toolbox view model when one exists.
 */
using Xceed.Wpf.Toolkit;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Media;
using AtenaStudio.ObjectModel;
using AtenaStudio.Graphics;
using AtenaStudio.UserInterface;
using System.Windows.Media.Media3D;
using AtenaStudio.Utils;
using AtenaStudio.Graphics.ColorScale;

namespace AtenaStudio.ViewModel
{
	/// <summary>
	/// Edit buffer for the drawing settings of diagrams along members. Values are copied from the
	/// post-process object on construction and pushed back only in ApplyChanges.
	/// </summary>
	public class Evolution1DPropertiesViewModel : ViewModelBase
	{
        private Project project;
        private PostProcessScene scene;
        /// <summary>
        /// Every read in setupProperties and every write in ApplyChanges goes through this field.
        /// It is taken once from the scene in the constructor and is not replaced afterwards.
        /// </summary>
        private RennoVex.PostProcess postProcess;

        /// <summary>
        /// The auto flag and the three manual components below are kept side by side. ApplyChanges
        /// writes all four whatever the flag says, so a manual axis typed earlier is still stored
        /// after switching to the automatic axis.
        /// </summary>
        private bool useAutoEvolution1DAxis;
        private double manualEvolution1DAxisX;
        private double manualEvolution1DAxisY;
        private double manualEvolution1DAxisZ;
        private bool evolution1DDrawArea;
        private bool evolution1DShowGuidingLines;
        private bool evolution1DShowLabels;
        /// <summary>
        /// Colours are held here as a single Color, while the post-process object keeps them as
        /// three float channels. The conversion happens in setupProperties on the way in and in
        /// ApplyChanges on the way out.
        /// </summary>
        private Color evolution1DAboveColor;
        private Color evolution1DBelowColor;
        /// <summary>
        /// Chosen from AvailableEvolution1DLineWidthValues. That list always contains the width
        /// that was stored when the view model was built, so the initial value always has a
        /// matching entry.
        /// </summary>
        private float evolution1DLineWidth;
        private double evolution1DScale;
        private bool evolution1DShowMinMax;
        private bool evolution1DShowLocalExtremes;
        private bool evolution1DShowAllLocalExtremes;
        private int evolution1DLocalExtremesCount;
        private int evolution1DNeighbourhoodOfLocalExtremes;
        private bool evolution1DShowFirstLast;
        /// <summary>
        /// Number of digits for value labels. The range 0 to 20 comes only from the two commands'
        /// can-execute checks, not from the field or its setter.
        /// </summary>
        private int evolution1DValuePrecision;
        /// <summary>
        /// Held as the enum here but stored as an int on the post-process object. The casts between
        /// the two are in setupProperties and ApplyChanges.
        /// </summary>
        private RennoVex.ValueFormatTypes evolution1DValueFormat;
        /// <summary>
        /// Both commands are created in the constructor and never replaced. The view binds to them
        /// through the ICommand properties further down.
        /// </summary>
        private RelayCommand evolution1DValuePrecisionDownCommand;
        private RelayCommand evolution1DValuePrecisionUpCommand;
        private bool sameEvolution1DDisplacementForForces;
        private bool sameEvolution1DDisplacementForMoments;

        #region Constructor

        /// <summary>
        /// scene must not be null, because its PostProcessObject is read straight away. The
        /// post-process object must not be null either, since the line-width list reads from it on
        /// the next step.
        /// </summary>
        public Evolution1DPropertiesViewModel(PostProcessScene scene, Project project)
		{
            this.project = project;
            this.scene = scene;
            this.postProcess = scene.PostProcessObject;

            // The current width is added to the fixed choices so a stored value outside the list
            // can still be selected. Distinct stops a duplicate when it already matches one, and
            // OrderBy keeps the list ascending. Example: a stored 5 gives 1, 2, 3, 4, 5, 6, 8, 10.
            AvailableEvolution1DLineWidthValues = new float[] { 1, 2, 3, 4, 6, 8, 10, postProcess.Evolution1DLineWidth }.Distinct().OrderBy(x => x).ToArray();

            // Holds every value of the format enum. An int stored on the post-process object that
            // matches no named member still casts without error in setupProperties, but it then
            // has no matching entry in this array.
            AvailableEvolution1DLabelFormatTypes = HelperFunctions.GetValuesOfEnum<RennoVex.ValueFormatTypes>();

            // The commands must exist before setupProperties sets the precision. Their can-execute
            // checks read that value.
            this.evolution1DValuePrecisionUpCommand = new RelayCommand(evolution1DValuePrecisionUpExecute, evolution1DValuePrecisionUpCanExecute);
            this.evolution1DValuePrecisionDownCommand = new RelayCommand(evolution1DValuePrecisionDownExecute, evolution1DValuePrecisionDownCanExecute);
            
            // Each setter raises PropertyChanged only when the stored value differs from the
            // field's default. A stored false or zero therefore raises no event here.
            setupProperties();            
		}

		#endregion

		#region Public properties

        /// <summary>
        /// Static, so every instance hands the view the same collection from ColorScale for both
        /// colour pickers.
        /// </summary>
        public static ObservableCollection<ColorItem> StandardColors
        {
            get { return ColorScale.StandardColors; }
        }

        /// <summary>
        /// Every setter in this class follows the same pattern. It compares with the current field
        /// and raises PropertyChanged only on a real change, so assigning the same value twice
        /// notifies once. A setter changes only the field; nothing reaches the post-process object
        /// until ApplyChanges.
        /// </summary>
        public Color Evolution1DAboveColor
        {
            get { return evolution1DAboveColor; }
            set
            {
                if (evolution1DAboveColor != value)
                {
                    evolution1DAboveColor = value;
                    OnPropertyChanged("Evolution1DAboveColor");
                }
            }
        }

        public Color Evolution1DBelowColor
        {
            get { return evolution1DBelowColor; }
            set
            {
                if (evolution1DBelowColor != value)
                {
                    evolution1DBelowColor = value;
                    OnPropertyChanged("Evolution1DBelowColor");
                }
            }
        }

        public bool Evolution1DDrawArea
        {
            get { return evolution1DDrawArea; }
            set
            {
                if (evolution1DDrawArea != value)
                {
                    evolution1DDrawArea = value;
                    OnPropertyChanged("Evolution1DDrawArea");
                }
            }
        }

        public bool Evolution1DShowGuidingLines
        {
            get { return evolution1DShowGuidingLines; }
            set
            {
                if (evolution1DShowGuidingLines != value)
                {
                    evolution1DShowGuidingLines = value;
                    OnPropertyChanged("Evolution1DShowGuidingLines");
                }
            }
        }

        public bool Evolution1DShowLabels
        {
            get { return evolution1DShowLabels; }
            set
            {
                if (evolution1DShowLabels != value)
                {
                    evolution1DShowLabels = value;
                    OnPropertyChanged("Evolution1DShowLabels");
                }
            }
        }

        /// <summary>
        /// Built once in the constructor, with no change notification. The view sees the list that
        /// existed when it first bound.
        /// </summary>
        public float[] AvailableEvolution1DLineWidthValues { get; private set; }

        /// <summary>
        /// The comparison is exact float equality. Values picked from the list come from the same
        /// array, so they compare equal to themselves.
        /// </summary>
        public float Evolution1DLineWidth
        {
            get { return evolution1DLineWidth; }
            set
            {
                if (evolution1DLineWidth != value)
                {
                    evolution1DLineWidth = value;
                    OnPropertyChanged("Evolution1DLineWidth");
                }
            }
        }

        #region AutoEvolution1DAxis

        /// <summary>
        /// The manual components stay editable and keep their values while this is true, because
        /// ApplyChanges writes them as well.
        /// </summary>
        public bool UseAutoEvolution1DAxis
        {
            get { return useAutoEvolution1DAxis; }
            set
            {
                if (useAutoEvolution1DAxis != value)
                {
                    useAutoEvolution1DAxis = value;
                    OnPropertyChanged("UseAutoEvolution1DAxis");
                }
            }
        }

        /// <summary>
        /// No normalisation or range check is done here or in ApplyChanges. A zero vector, for
        /// example, is passed on to the post-process object as 0, 0, 0.
        /// </summary>
        public double ManualEvolution1DAxisX
        {
            get { return manualEvolution1DAxisX; }
            set
            {
                if (manualEvolution1DAxisX != value)
                {
                    manualEvolution1DAxisX = value;
                    OnPropertyChanged("ManualEvolution1DAxisX");
                }
            }
        }

        public double ManualEvolution1DAxisY
        {
            get { return manualEvolution1DAxisY; }
            set
            {
                if (manualEvolution1DAxisY != value)
                {
                    manualEvolution1DAxisY = value;
                    OnPropertyChanged("ManualEvolution1DAxisY");
                }
            }
        }

        public double ManualEvolution1DAxisZ
        {
            get { return manualEvolution1DAxisZ; }
            set
            {
                if (manualEvolution1DAxisZ != value)
                {
                    manualEvolution1DAxisZ = value;
                    OnPropertyChanged("ManualEvolution1DAxisZ");
                }
            }
        }

        #endregion

        /// <summary>
        /// Besides the post-process object, ApplyChanges also copies this value to the structure
        /// toolbox view model when one exists.
        /// </summary>
        public double Evolution1DScale
        {
            get { return evolution1DScale; }
            set
            {
                if (evolution1DScale != value)
                {
                    evolution1DScale = value;
                    OnPropertyChanged("Evolution1DScale");
                }
            }
        }

        public bool Evolution1DShowMinMax
        {
            get { return evolution1DShowMinMax; }
            set
            {
                if (evolution1DShowMinMax != value)
                {
                    evolution1DShowMinMax = value;
                    OnPropertyChanged("Evolution1DShowMinMax");
                }
            }
        }

        public bool Evolution1DShowLocalExtremes
        {
            get { return evolution1DShowLocalExtremes; }
            set
            {
                if (evolution1DShowLocalExtremes != value)
                {
                    evolution1DShowLocalExtremes = value;
                    OnPropertyChanged("Evolution1DShowLocalExtremes");
                }
            }
        }

        public bool Evolution1DShowAllLocalExtremes
        {
            get { return evolution1DShowAllLocalExtremes; }
            set
            {
                if (evolution1DShowAllLocalExtremes != value)
                {
                    evolution1DShowAllLocalExtremes = value;
                    OnPropertyChanged("Evolution1DShowAllLocalExtremes");
                }
            }
        }

        /// <summary>
        /// Any int is accepted. No lower or upper bound is checked before ApplyChanges writes it
        /// back.
        /// </summary>
        public int Evolution1DLocalExtremesCount
        {
            get { return evolution1DLocalExtremesCount; }
            set
            {
                if (evolution1DLocalExtremesCount != value)
                {
                    evolution1DLocalExtremesCount = value;
                    OnPropertyChanged("Evolution1DLocalExtremesCount");
                }
            }
        }

        public int Evolution1DNeighbourhoodOfLocalExtremes
        {
            get { return evolution1DNeighbourhoodOfLocalExtremes; }
            set
            {
                if (evolution1DNeighbourhoodOfLocalExtremes != value)
                {
                    evolution1DNeighbourhoodOfLocalExtremes = value;
                    OnPropertyChanged("Evolution1DNeighbourhoodOfLocalExtremes");
                }
            }
        }

        public bool Evolution1DShowFirstLast
        {
            get { return evolution1DShowFirstLast; }
            set
            {
                if (evolution1DShowFirstLast != value)
                {
                    evolution1DShowFirstLast = value;
                    OnPropertyChanged("Evolution1DShowFirstLast");
                }
            }
        }

        /// <summary>
        /// The setter accepts any int, including values outside 0 to 20. Only the Up and Down
        /// commands keep to that range, through their can-execute checks.
        /// </summary>
        public int Evolution1DValuePrecision
        {
            get { return evolution1DValuePrecision; }
            set
            {
                if (evolution1DValuePrecision != value)
                {
                    evolution1DValuePrecision = value;
                    OnPropertyChanged("Evolution1DValuePrecision");
                }
            }
        }

        public RennoVex.ValueFormatTypes Evolution1DValueFormat
        {
            get { return evolution1DValueFormat; }
            set
            {
                if (evolution1DValueFormat != value)
                {
                    evolution1DValueFormat = value;
                    OnPropertyChanged("Evolution1DValueFormat");
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor from the enum type and never refreshed.
        /// </summary>
        public RennoVex.ValueFormatTypes[] AvailableEvolution1DLabelFormatTypes { get; private set; }

        /// <summary>
        /// The RelayCommand is exposed only as ICommand, so the view can execute it but cannot
        /// replace it.
        /// </summary>
        public System.Windows.Input.ICommand Evolution1DValuePrecisionUpCommand
        {
            get { return evolution1DValuePrecisionUpCommand; }
        }

        public System.Windows.Input.ICommand Evolution1DValuePrecisionDownCommand
        {
            get { return evolution1DValuePrecisionDownCommand; }
        }

        /// <summary>
        /// Holds exactly six entries in the fixed order Nx, Vy, Vz, Mx, My, Mz. ApplyChanges reads
        /// them by index, so the order must match setupProperties. It stays null until
        /// setupProperties runs.
        /// </summary>
        public ObservableCollection<QuantityScale> AvailableQuantities { get; private set; }

        public bool SameEvolution1DDisplacementForForces
        {
            get { return sameEvolution1DDisplacementForForces; }
            set
            {
                if (sameEvolution1DDisplacementForForces != value)
                {
                    sameEvolution1DDisplacementForForces = value;
                    OnPropertyChanged("SameEvolution1DDisplacementForForces");
                }
            }
        }

        public bool SameEvolution1DDisplacementForMoments
        {
            get { return sameEvolution1DDisplacementForMoments; }
            set
            {
                if (sameEvolution1DDisplacementForMoments != value)
                {
                    sameEvolution1DDisplacementForMoments = value;
                    OnPropertyChanged("SameEvolution1DDisplacementForMoments");
                }
            }
        }
        #endregion

		#region Public functions

        /// <summary>
        /// Colours are split into three float channels because the post-process object stores
        /// colour per channel.
        /// </summary>
        public void ApplyChanges()
		{
            // Reused for both colours. Only the first three entries are read, as red, green and
            // blue, and each is narrowed from double to float. An array with fewer than three
            // entries would throw IndexOutOfRangeException.
            double[] rgbValues;

            rgbValues = HelperFunctions.ColorToRgb(evolution1DAboveColor);
            postProcess.Evolution1DAboveRed = (float)rgbValues[0];
            postProcess.Evolution1DAboveGreen = (float)rgbValues[1];
            postProcess.Evolution1DAboveBlue = (float)rgbValues[2];

            rgbValues = HelperFunctions.ColorToRgb(evolution1DBelowColor);
            postProcess.Evolution1DBelowRed = (float)rgbValues[0];
            postProcess.Evolution1DBelowGreen = (float)rgbValues[1];
            postProcess.Evolution1DBelowBlue = (float)rgbValues[2];

            // The flag and the three manual components are written whatever the flag's value. A
            // manual axis typed earlier therefore survives switching to the automatic axis.
            postProcess.Evolution1DUseAutoDisplacementAxis = UseAutoEvolution1DAxis;

            postProcess.Evolution1DDisplacementAxisX = ManualEvolution1DAxisX;
            postProcess.Evolution1DDisplacementAxisY = ManualEvolution1DAxisY;
            postProcess.Evolution1DDisplacementAxisZ = ManualEvolution1DAxisZ;

            // Called after the three axis components and the auto flag are written, so it picks up
            // the new axis values. Moving it before those writes would use stale values.
            postProcess.SetEvolution1DDisplacementAxisIntoPostProcessObject();
           
            // The remaining settings are copied one to one with no conversion and no range check.
            // Example: a precision of 25 set directly on the property is stored as 25.
            postProcess.Evolution1DLineWidth = Evolution1DLineWidth;
            postProcess.Evolution1DShowGuidingLines = Evolution1DShowGuidingLines;
            postProcess.Evolution1DDrawArea = Evolution1DDrawArea;
            postProcess.Evolution1DShowLabels = Evolution1DShowLabels;
            postProcess.Evolution1DScale = Evolution1DScale;
            postProcess.Evolution1DShowMinMax = Evolution1DShowMinMax;
            postProcess.Evolution1DShowLocalExtremes = Evolution1DShowLocalExtremes;
            postProcess.Evolution1DShowAllLocalExtremes = Evolution1DShowAllLocalExtremes;
            postProcess.Evolution1DLocalExtremesCount = Evolution1DLocalExtremesCount;
            postProcess.Evolution1DNeighbourhoodOfLocalExtremes = Evolution1DNeighbourhoodOfLocalExtremes;
            postProcess.Evolution1DShowFirstLast = Evolution1DShowFirstLast;
            // The format is stored as an int, so the enum is cast here and cast back in
            // setupProperties. The enum's numeric values must stay stable.
            postProcess.Evolution1DValueFormat = ((int)Evolution1DValueFormat);
            postProcess.Evolution1DValuePrecision = Evolution1DValuePrecision;

            // These indices depend on the order of the entries added in setupProperties.
            postProcess.Evolutions1DScale_Nx = AvailableQuantities[0].RelativeScale;
            postProcess.Evolutions1DScale_Vy = AvailableQuantities[1].RelativeScale;
            postProcess.Evolutions1DScale_Vz = AvailableQuantities[2].RelativeScale;
            postProcess.Evolutions1DScale_Mx = AvailableQuantities[3].RelativeScale;
            postProcess.Evolutions1DScale_My = AvailableQuantities[4].RelativeScale;
            postProcess.Evolutions1DScale_Mz = AvailableQuantities[5].RelativeScale;

            // These two flags are copied as they are. No quantity scale is changed here when they
            // are true.
            postProcess.SameEvolution1DDisplacementForForces = SameEvolution1DDisplacementForForces;
            postProcess.SameEvolution1DDisplacementForMoments = SameEvolution1DDisplacementForMoments;

            // sync values with structure toolbox
            if (WindowManager.CurrentInstance.StructureToolboxViewModel != null)
            {
                // Only the label flag and the scale are mirrored. Every other setting reaches the
                // rest of the program only through the post-process object.
                WindowManager.CurrentInstance.StructureToolboxViewModel.Evolution1DShowLabels = Evolution1DShowLabels;
                WindowManager.CurrentInstance.StructureToolboxViewModel.Evolution1DScale = Evolution1DScale;
            }                    
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Most values go through property setters. The two colours are written to their fields and
		/// then announced explicitly.
		/// </summary>
		private void setupProperties()
		{
            // Called only from the constructor, after the commands exist. Going through the
            // setters means the view is told about each value that differs from the field default.
            UseAutoEvolution1DAxis = postProcess.Evolution1DUseAutoDisplacementAxis;

            ManualEvolution1DAxisX = postProcess.Evolution1DDisplacementAxisX;
            ManualEvolution1DAxisY = postProcess.Evolution1DDisplacementAxisY;
            ManualEvolution1DAxisZ = postProcess.Evolution1DDisplacementAxisZ;

            Evolution1DLineWidth = postProcess.Evolution1DLineWidth;
            Evolution1DShowGuidingLines = postProcess.Evolution1DShowGuidingLines;
            Evolution1DDrawArea = postProcess.Evolution1DDrawArea;
            Evolution1DShowLabels = postProcess.Evolution1DShowLabels;
            Evolution1DScale = postProcess.Evolution1DScale;
            Evolution1DShowMinMax = postProcess.Evolution1DShowMinMax;
            Evolution1DShowLocalExtremes = postProcess.Evolution1DShowLocalExtremes;
            Evolution1DShowAllLocalExtremes = postProcess.Evolution1DShowAllLocalExtremes;
            Evolution1DLocalExtremesCount = postProcess.Evolution1DLocalExtremesCount;
            Evolution1DNeighbourhoodOfLocalExtremes = postProcess.Evolution1DNeighbourhoodOfLocalExtremes;
            Evolution1DShowFirstLast = postProcess.Evolution1DShowFirstLast;
            // The stored int is cast to the enum without checking it. A number with no named
            // member is kept as that raw value.
            Evolution1DValueFormat = ((RennoVex.ValueFormatTypes)postProcess.Evolution1DValueFormat);
            // Taken as stored, even outside 0 to 20. Example: a stored 25 leaves Up disabled and
            // Down enabled, and each press of Down lowers it by one until it reaches 20.
            Evolution1DValuePrecision = postProcess.Evolution1DValuePrecision;

            // Set on the fields, then announced with the two calls below, so the view is notified
            // once for each colour.
            evolution1DAboveColor = HelperFunctions.RgbToColor(postProcess.Evolution1DAboveRed, postProcess.Evolution1DAboveGreen, postProcess.Evolution1DAboveBlue);
            evolution1DBelowColor = HelperFunctions.RgbToColor(postProcess.Evolution1DBelowRed, postProcess.Evolution1DBelowGreen, postProcess.Evolution1DBelowBlue);

            OnPropertyChanged(() => Evolution1DBelowColor);
            OnPropertyChanged(() => Evolution1DAboveColor);

            // A fresh collection is built on every call, with no change notification for
            // AvailableQuantities. It is only assigned during construction.
            AvailableQuantities = new ObservableCollection<QuantityScale>();
            // Each QuantityScale pairs a stored relative scale with the cut-plane quantity it
            // belongs to, in the order normal force, two shear forces, then three moments.
            this.AvailableQuantities.Add(new QuantityScale(postProcess.Evolutions1DScale_Nx, RennoVex.IntegratedQuantitiesOnCutPlane.NormalForce));
            this.AvailableQuantities.Add(new QuantityScale(postProcess.Evolutions1DScale_Vy, RennoVex.IntegratedQuantitiesOnCutPlane.ShearForceY));
            this.AvailableQuantities.Add(new QuantityScale(postProcess.Evolutions1DScale_Vz, RennoVex.IntegratedQuantitiesOnCutPlane.ShearForceZ));
            this.AvailableQuantities.Add(new QuantityScale(postProcess.Evolutions1DScale_Mx, RennoVex.IntegratedQuantitiesOnCutPlane.MomentX));
            this.AvailableQuantities.Add(new QuantityScale(postProcess.Evolutions1DScale_My, RennoVex.IntegratedQuantitiesOnCutPlane.MomentY));
            this.AvailableQuantities.Add(new QuantityScale(postProcess.Evolutions1DScale_Mz, RennoVex.IntegratedQuantitiesOnCutPlane.MomentZ));

            // Read last, after the quantity list exists, although nothing here depends on that
            // order.
            SameEvolution1DDisplacementForForces = postProcess.SameEvolution1DDisplacementForForces;
            SameEvolution1DDisplacementForMoments = postProcess.SameEvolution1DDisplacementForMoments;
		}
        
        /// <summary>
        /// No upper bound is checked here. The limit comes only from the can-execute test below.
        /// </summary>
        private void evolution1DValuePrecisionUpExecute(object param)
        {
            // Goes through the property setter, so the view is notified of each step. Example: 3
            // becomes 4 with one PropertyChanged event.
            this.Evolution1DValuePrecision++;
        }

        private bool evolution1DValuePrecisionUpCanExecute(object param)
		{
            // Caps precision at 20 digits. Example: at 20 the Up command is disabled, and at 19
            // one more press reaches 20.
            return (this.Evolution1DValuePrecision < 20);
		}

        /// <summary>
        /// No lower bound is checked here. The Down command is kept from running at 0 only by its
        /// can-execute test below.
        /// </summary>
        private void evolution1DValuePrecisionDownExecute(object param)
		{
            // Example: 1 becomes 0. After that the can-execute test returns false, so a further
            // press has no effect.
            this.Evolution1DValuePrecision--;
		}

        private bool evolution1DValuePrecisionDownCanExecute(object param)
		{
            // Stops precision from going below 0. The setter itself does not enforce this, so a
            // direct assignment can still go negative.
            return (this.Evolution1DValuePrecision > 0);
		}

		#endregion
	}
}
