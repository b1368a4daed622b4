/*
 * Backs a settings panel for the working-plane grid of model viewports: grid line spacing and
 * counts, the plane origin, its three axis directions and an offset along the normal. At setup the
 * values are read from one ViewportSettings' WorkingPlane into private fields, which are exposed
 * as bindable properties. ApplyChanges writes them back to the user preferences, to the referenced
 * model view, or to every open model view. The selected AxesDefinition names the two directions
 * the user supplies; updateAxesExecute normalizes that pair, derives the third axis by cross
 * products and fills error tooltips when an input is zero or the pair is parallel. The four select
 * commands let the user pick a model point instead of typing one: checking a command puts the
 * shared SelectionManager into single-point mode, and unchecking it reads the picked point, with
 * directions measured from the current origin.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.WorkingPlane;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Relies on the base class for IsUserPreferences and _settingsObject; every value edited here
    /// lives in private fields until ApplyChanges copies it out.
    /// </summary>
    public class ViewportsGridUSViewModel : SharedSettingsAbstractViewModel
    {
        #region Variables

        /// <summary>
        /// Shown in a direction's tooltip when its vector has no length; a non-null tooltip is what
        /// marks that direction as invalid.
        /// </summary>
        readonly string ZeroVectorLengthErrorText = "Vector length cannot be zero.";
        /// <summary>
        /// Set on both members of a pair when they lie along one line, because no plane can be
        /// built from them.
        /// </summary>
        readonly string ParallelVectorsErrorText = "Vectors cannot be parallel.";
        /// <summary>
        /// The pick commands switch between these titles: Select while idle, Finish while a point
        /// pick is in progress.
        /// </summary>
        readonly string SelectText = "Select";
        readonly string FinishText = "Finish";

        #region ViewPoints
        /// <summary>
        /// Plane origin, stored as a vector so that the direction picks can subtract it component
        /// by component from a picked point.
        /// </summary>
        CcVector3d origin;
        #endregion

        #region Deltas for increments
        /// <summary>
        /// Step sizes for the origin fields, computed once by setupIncrementDeltas from the model's
        /// extent and then exposed read-only.
        /// </summary>
        double originDeltaX;
        double originDeltaY;
        double originDeltaZ;
        #endregion

        #region ViewDirections
        /// <summary>
        /// The three plane axes as last typed, picked or loaded; only updateAxesExecute normalizes
        /// them and makes them orthogonal.
        /// </summary>
        CcVector3d normalDirection;
        CcVector3d xAxisDirection;
        CcVector3d yAxisDirection;
        #endregion

        /// <summary>
        /// Fixed step of 0.1 for the direction fields.
        /// </summary>
        double axisDelta;

        #region Tooltips
        /// <summary>
        /// Null means no error; any text marks the field invalid, and the three direction texts
        /// drive HasErrorsInCoordinates.
        /// </summary>
        string originErrorToolTip;
        string normalDirectionErrorToolTip;
        string xAxisDirectionErrorToolTip;
        string yAxisDirectionErrorToolTip;
        #endregion

        #region RichCommands
        /// <summary>
        /// Checkable commands; the IsChecked state at the moment of execution decides whether a
        /// call starts a point pick or finishes it.
        /// </summary>
        RichCommand selectOriginCommand;
        RichCommand selectNormalDirectionCommand;
        RichCommand selectXAxisDirectionCommand;
        RichCommand selectYAxisDirectionCommand;
        #endregion

        #region Commands
        RelayCommand updateAxesCommand;
        RelayCommand translateAlongNormalCommand;
        RelayCommand adjustAccordingToGeometryCommand;
        #endregion

        #region Other Properties
        /// <summary>
        /// Filled from all values of the AxesDefinition enum; the selection defaults to the last of
        /// them.
        /// </summary>
        AxesDefinition[] availableAxesDefinitions;
        AxesDefinition selectedAxesDefinition;

        /// <summary>
        /// Viewport the panel is loaded from: the one passed to the constructor, or else the
        /// settings object's own ViewportSettings.
        /// </summary>
        ViewportSettings _settings;
        #endregion
        #endregion

        /// <summary>
        /// _settings has to be assigned before setupProperties runs, because that method loads the
        /// grid plane from it.
        /// </summary>
        public ViewportsGridUSViewModel(bool isUserPreferences, ViewportSettings viewport) : base(isUserPreferences)
        {
            if (viewport != null)
            {
                this._settings = viewport;
            }
            else
            {
                this._settings = this._settingsObject.ViewportSettings;
            }

            this.setupProperties();
        }

        #region Properties

        /// <summary>
        /// True when any of the three direction tooltips holds a message; ApplyChanges returns on
        /// it without writing anything.
        /// </summary>
        public bool HasErrorsInCoordinates
        {
            get
            {
                return this.NormalDirectionErrorToolTip != null || this.XAxisDirectionErrorToolTip != null || this.YAxisDirectionErrorToolTip != null;
            }
        }

        #region Common
        bool applyOnlyOnActiveViewport;
        /// <summary>
        /// Outside user preferences, decides whether ApplyChanges and the geometry adjustment touch
        /// only the referenced model view or every open model view; setupProperties starts it as
        /// true.
        /// </summary>
        public bool ApplyOnlyOnActiveViewport
        {
            get
            {
                return this.applyOnlyOnActiveViewport;
            }
            set
            {
                if (this.applyOnlyOnActiveViewport != value)
                {
                    this.applyOnlyOnActiveViewport = value;
                    this.RaisePropertyChanged(() => this.ApplyOnlyOnActiveViewport);
                }
            }
        }

        /// <summary>
        /// Hides the active-viewport option while editing user preferences, where the preferences
        /// viewport is the only target.
        /// </summary>
        public Visibility ApplyOnActiveViewportVisibility
        {
            get
            {
                return this._settingsObject is UserPreferences ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        bool automaticAdjustmentForPredefinedViews;
        public bool AutomaticAdjustmentForPredefinedViews
        {
            get
            {
                return this.automaticAdjustmentForPredefinedViews;
            }
            set
            {
                if (this.automaticAdjustmentForPredefinedViews != value)
                {
                    this.automaticAdjustmentForPredefinedViews = value;
                    this.RaisePropertyChanged(() => this.AutomaticAdjustmentForPredefinedViews);
                }
            }
        }
        #endregion

        #region WorkingPlane
        float gridLinesDistance;
        public float GridLinesDistance
        {
            get
            {
                return this.gridLinesDistance;
            }
            set
            {
                if (this.gridLinesDistance != value)
                {
                    this.gridLinesDistance = value;
                    this.RaisePropertyChanged(() => this.GridLinesDistance);
                }
            }
        }
        public string GridLinesDistanceUnits => PreProject.Instance.UnitsForDistance;

        int majorLineEveryMinorsCount;
        public int MajorLineEveryMinorsCount
        {
            get
            {
                return this.majorLineEveryMinorsCount;
            }
            set
            {
                if (this.majorLineEveryMinorsCount != value)
                {
                    this.majorLineEveryMinorsCount = value;
                    this.RaisePropertyChanged(() => this.MajorLineEveryMinorsCount);
                }
            }
        }

        int gridLinesCount;
        public int GridLinesCount
        {
            get
            {
                return this.gridLinesCount;
            }
            set
            {
                if (this.gridLinesCount != value)
                {
                    this.gridLinesCount = value;
                    this.RaisePropertyChanged(() => this.GridLinesCount);
                }
            }
        }

        #endregion

        #region Plane
        /// <summary>
        /// The origin setters write straight into the origin vector and notify only when the value
        /// really changes; nothing is validated here.
        /// </summary>
        public double OriginX
        {
            get
            {
                return this.origin.X;
            }
            set
            {
                if (this.origin.X != value)
                {
                    this.origin.X = value;
                    this.RaisePropertyChanged(() => this.OriginX);
                }
            }
        }

        public double OriginY
        {
            get
            {
                return this.origin.Y;
            }
            set
            {
                if (this.origin.Y != value)
                {
                    this.origin.Y = value;
                    this.RaisePropertyChanged(() => this.OriginY);
                }
            }
        }

        public double OriginZ
        {
            get
            {
                return this.origin.Z;
            }
            set
            {
                if (this.origin.Z != value)
                {
                    this.origin.Z = value;
                    this.RaisePropertyChanged(() => this.OriginZ);
                }
            }
        }

        /// <summary>
        /// The Z field is shown only in 3D space; in other spaces Z keeps whatever value was loaded
        /// or picked.
        /// </summary>
        public Visibility OriginZVisibility
        {
            get
            {
                return PreProject.Instance.SpaceType == SpaceType.Atena3D ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool CanChangeAxisDefinition
        {
            get
            {
                return PreProject.Instance.SpaceType == SpaceType.Atena3D;
            }
        }

        /// <summary>
        /// The direction setters store the raw typed value; it stays unnormalized until
        /// updateAxesExecute runs.
        /// </summary>
        public double NormalDirectionX
        {
            get
            {
                return this.normalDirection.X;
            }
            set
            {
                if (this.normalDirection.X != value)
                {
                    this.normalDirection.X = value;
                    this.RaisePropertyChanged(() => this.NormalDirectionX);
                }
            }
        }

        public double NormalDirectionY
        {
            get
            {
                return this.normalDirection.Y;
            }
            set
            {
                if (this.normalDirection.Y != value)
                {
                    this.normalDirection.Y = value;
                    this.RaisePropertyChanged(() => this.NormalDirectionY);
                }
            }
        }

        public double NormalDirectionZ
        {
            get
            {
                return this.normalDirection.Z;
            }
            set
            {
                if (this.normalDirection.Z != value)
                {
                    this.normalDirection.Z = value;
                    this.RaisePropertyChanged(() => this.NormalDirectionZ);
                }
            }
        }

        public double XAxisDirectionX
        {
            get
            {
                return this.xAxisDirection.X;
            }
            set
            {
                if (this.xAxisDirection.X != value)
                {
                    this.xAxisDirection.X = value;
                    this.RaisePropertyChanged(() => this.XAxisDirectionX);
                }
            }
        }

        public double XAxisDirectionY
        {
            get
            {
                return this.xAxisDirection.Y;
            }
            set
            {
                if (this.xAxisDirection.Y != value)
                {
                    this.xAxisDirection.Y = value;
                    this.RaisePropertyChanged(() => this.XAxisDirectionY);
                }
            }
        }

        public double XAxisDirectionZ
        {
            get
            {
                return this.xAxisDirection.Z;
            }
            set
            {
                if (this.xAxisDirection.Z != value)
                {
                    this.xAxisDirection.Z = value;
                    this.RaisePropertyChanged(() => this.XAxisDirectionZ);
                }
            }
        }

        public double YAxisDirectionX
        {
            get
            {
                return this.yAxisDirection.X;
            }
            set
            {
                if (this.yAxisDirection.X != value)
                {
                    this.yAxisDirection.X = value;
                    this.RaisePropertyChanged(() => this.YAxisDirectionX);
                }
            }
        }

        public double YAxisDirectionY
        {
            get
            {
                return this.yAxisDirection.Y;
            }
            set
            {
                if (this.yAxisDirection.Y != value)
                {
                    this.yAxisDirection.Y = value;
                    this.RaisePropertyChanged(() => this.YAxisDirectionY);
                }
            }
        }

        public double YAxisDirectionZ
        {
            get
            {
                return this.yAxisDirection.Z;
            }
            set
            {
                if (this.yAxisDirection.Z != value)
                {
                    this.yAxisDirection.Z = value;
                    this.RaisePropertyChanged(() => this.YAxisDirectionZ);
                }
            }
        }

        /// <summary>
        /// These step values are never re-notified, so they stay as computed at setup.
        /// </summary>
        public double OriginDeltaX
        {
            get
            {
                return this.originDeltaX;
            }
        }

        public double OriginDeltaY
        {
            get
            {
                return this.originDeltaY;
            }
        }

        public double OriginDeltaZ
        {
            get
            {
                return this.originDeltaZ;
            }
        }

        public double AxisDelta
        {
            get
            {
                return this.axisDelta;
            }
        }

        public string OriginErrorToolTip
        {
            get
            {
                return this.originErrorToolTip;
            }
            set
            {
                if (this.originErrorToolTip != value)
                {
                    this.originErrorToolTip = value;
                    this.RaisePropertyChanged(() => this.OriginErrorToolTip);
                }
            }
        }

        public string NormalDirectionErrorToolTip
        {
            get
            {
                return this.normalDirectionErrorToolTip;
            }
            set
            {
                if (this.normalDirectionErrorToolTip != value)
                {
                    this.normalDirectionErrorToolTip = value;
                    this.RaisePropertyChanged(() => this.NormalDirectionErrorToolTip);
                }
            }
        }

        public string XAxisDirectionErrorToolTip
        {
            get
            {
                return this.xAxisDirectionErrorToolTip;
            }
            set
            {
                if (this.xAxisDirectionErrorToolTip != value)
                {
                    this.xAxisDirectionErrorToolTip = value;
                    this.RaisePropertyChanged(() => this.XAxisDirectionErrorToolTip);
                }
            }
        }

        public string YAxisDirectionErrorToolTip
        {
            get
            {
                return this.yAxisDirectionErrorToolTip;
            }
            set
            {
                if (this.yAxisDirectionErrorToolTip != value)
                {
                    this.yAxisDirectionErrorToolTip = value;
                    this.RaisePropertyChanged(() => this.YAxisDirectionErrorToolTip);
                }
            }
        }

        public RichCommand SelectOriginCommand
        {
            get => this.selectOriginCommand;
        }

        public RichCommand SelectNormalDirectionCommand
        {
            get => this.selectNormalDirectionCommand;
        }

        public RichCommand SelectXAxisDirectionCommand
        {
            get => this.selectXAxisDirectionCommand;
        }

        public RichCommand SelectYAxisDirectionCommand
        {
            get => this.selectYAxisDirectionCommand;
        }

        /// <summary>
        /// A direction is disabled when the selected definition is the pair that leaves it out, and
        /// that direction is the one updateAxesExecute derives; for example, XAxis_YAxis disables
        /// the normal.
        /// </summary>
        public bool IsEnabledNormalDirection
        {
            get => this.SelectedAxesDefinition != AxesDefinition.XAxis_YAxis;
        }

        public bool IsEnabledXAxisDirection
        {
            get => this.SelectedAxesDefinition != AxesDefinition.Normal_YAxis;
        }

        public bool IsEnabledYAxisDirection
        {
            get => this.SelectedAxesDefinition != AxesDefinition.Normal_XAxis;
        }
        #endregion

        #region Global settings
        public AxesDefinition[] AvailableAxesDefinitions
        {
            get
            {
                return this.availableAxesDefinitions;
            }
        }

        /// <summary>
        /// Changing the definition also re-notifies the three IsEnabled properties, so the view can
        /// switch which direction fields are editable.
        /// </summary>
        public AxesDefinition SelectedAxesDefinition
        {
            get
            {
                return this.selectedAxesDefinition;
            }
            set
            {
                if (this.selectedAxesDefinition != value)
                {
                    this.selectedAxesDefinition = value;
                    this.RaisePropertyChanged(() => this.SelectedAxesDefinition);
                    this.RaisePropertyChanged(() => this.IsEnabledNormalDirection);
                    this.RaisePropertyChanged(() => this.IsEnabledXAxisDirection);
                    this.RaisePropertyChanged(() => this.IsEnabledYAxisDirection);
                }
            }
        }
        #endregion

        #region Miscellaneous
        public System.Windows.Input.ICommand UpdateAxesCommand
        {
            get => this.updateAxesCommand;
        }

        public RelayCommand TranslateAlongNormalCommand
        {
            get => this.translateAlongNormalCommand;
        }

        public RelayCommand AdjustAccordingToGeometryCommand
        {
            get => this.adjustAccordingToGeometryCommand;
        }

        double originOffset;
        /// <summary>
        /// Distance the origin moves on each TranslateAlongNormal call; it is also saved into every
        /// target working plane.
        /// </summary>
        public double OriginOffset
        {
            get
            {
                return this.originOffset;
            }
            set
            {
                if (this.originOffset != value)
                {
                    this.originOffset = value;
                    this.RaisePropertyChanged(() => this.OriginOffset);
                }
            }
        }
        #endregion

        #endregion

        #region Methods

        #region public

        /// <summary>
        /// Validates and rebuilds the axes, ends any pick mode, then copies the panel into each
        /// target viewport's working plane. The target is the preferences viewport when editing
        /// preferences; otherwise it is the referenced model view alone, or every
        /// ModelViewViewModel among the window manager's anchorables.
        /// </summary>
        public override void ApplyChanges()
        {
            // The axes are rebuilt before they are read, so the saved X and Y are unit length and
            // orthogonal, and the errors checked below are those of the directions as typed.
            this.updateAxesExecute(null);
            // With an invalid pair nothing is written, and the error tooltips stay visible for the
            // user.
            if (this.HasErrorsInCoordinates)
                return;

            // Passing null leaves all four pick commands unchecked.
            this.uncheckAllCommands(null);

            List<ViewportSettings> viewportsForSaving = new List<ViewportSettings>();

            if (this.IsUserPreferences)
            {
                viewportsForSaving.Add(this._settingsObject.ViewportSettings);
            }
            else if (this.ApplyOnlyOnActiveViewport)
            {
                // When no model view is referenced, the list stays empty and the loop below writes
                // nothing.
                ModelViewViewModel modelVM = PreWindowManager.Instance.GetReferencedModelViewVM();
                if (modelVM != null)
                {
                    viewportsForSaving.Add(modelVM.PreScene.Settings);
                }
            }
            else
            {
                var viewsToChangeSettings = PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>();
                if (viewsToChangeSettings.Count() > 0)
                {
                    viewportsForSaving.AddRange(viewsToChangeSettings.Select(vm => vm.PreScene.Settings));
                }
            }

            foreach (var settings in viewportsForSaving)
            {
                settings.WorkingPlane.GridLinesCount = this.GridLinesCount;
                settings.WorkingPlane.GridLinesDistance = this.GridLinesDistance;
                settings.WorkingPlane.MajorLinesEveryMinorCount = this.MajorLineEveryMinorsCount;
                settings.WorkingPlane.OriginOffset = this.OriginOffset;
                settings.WorkingPlane.AutomaticAdjustmentForPredefinedViews = this.AutomaticAdjustmentForPredefinedViews;
                // Only the origin, X and Y are handed to SetPlane; the normal held in this panel
                // is not passed.
                settings.WorkingPlane.SetPlane(new CcPoint3d(this.OriginX, this.OriginY, this.OriginZ),
                    new CcVector3d(this.XAxisDirectionX, this.XAxisDirectionY, this.XAxisDirectionZ),
                    new CcVector3d(this.YAxisDirectionX, this.YAxisDirectionY, this.YAxisDirectionZ));
            };
        }
        #endregion

        /// <summary>
        /// The pick commands are created before loadGridPlane runs, so they already exist when the
        /// loaded values raise notifications to the view.
        /// </summary>
        protected override void setupProperties()
        {
            this.ApplyOnlyOnActiveViewport = true;

            this.availableAxesDefinitions = HelperFunctions.GetValuesOfEnum<AxesDefinition>();
            // Last() needs an enum with at least one value. The field is set directly, so the
            // IsEnabled properties are not notified during setup.
            this.selectedAxesDefinition = this.availableAxesDefinitions.Last();

            this.selectOriginCommand = new RichCommand(this.selectOriginExecute);
            this.selectNormalDirectionCommand = new RichCommand(this.selectNormalDirectionExecute);
            this.selectXAxisDirectionCommand = new RichCommand(this.selectXAxisDirectionExecute);
            this.selectYAxisDirectionCommand = new RichCommand(this.selectYAxisDirectionExecute);

            this.selectOriginCommand.Title = this.SelectText;
            this.selectNormalDirectionCommand.Title = this.SelectText;
            this.selectXAxisDirectionCommand.Title = this.SelectText;
            this.selectYAxisDirectionCommand.Title = this.SelectText;

            this.updateAxesCommand = new RelayCommand(this.updateAxesExecute);
            this.translateAlongNormalCommand = new RelayCommand(this.translateAlongNormalExecute);
            this.adjustAccordingToGeometryCommand = new RelayCommand(this.adjustAccordingToGeometryExecute);

            this.setupIncrementDeltas();

            // Loads through the public setters, so each loaded value that differs from the current
            // one raises a change notification.
            this.loadGridPlane(_settings.WorkingPlane);

            // Saves the shared selection state during setup, before any pick command changes the
            // selection settings.
            SelectionManager.Instance.SaveState();
        }

        /// <summary>
        /// Ends any pick in progress: each checked command is unchecked and its execute method is
        /// run, so the unchecked branch takes the selected point. The origin is handled first
        /// because the three direction picks subtract the current origin.
        /// </summary>
        public void FinishAllCommands()
        {
            if (SelectOriginCommand.IsChecked)
            {
                SelectOriginCommand.IsChecked = false;
                selectOriginExecute(null);
            }
            if (SelectXAxisDirectionCommand.IsChecked)
            {
                SelectXAxisDirectionCommand.IsChecked = false;
                selectXAxisDirectionExecute(null);
            }
            if (SelectYAxisDirectionCommand.IsChecked)
            {
                SelectYAxisDirectionCommand.IsChecked = false;
                selectYAxisDirectionExecute(null);
            }
            if (SelectNormalDirectionCommand.IsChecked)
            {
                SelectNormalDirectionCommand.IsChecked = false;
                selectNormalDirectionExecute(null);
            }
        }

        #region private

        /// <summary>
        /// Leaves at most one pick active: all four commands are cleared, then except is checked
        /// again. The execute methods pass their own command here, so starting one pick ends the
        /// others.
        /// </summary>
        private void uncheckAllCommands(RichCommand except)
        {
            this.SelectOriginCommand.IsChecked = false;
            this.SelectNormalDirectionCommand.IsChecked = false;
            this.SelectXAxisDirectionCommand.IsChecked = false;
            this.SelectYAxisDirectionCommand.IsChecked = false;

            if (except != null)
            {
                except.IsChecked = true;
            }
        }

        /// <summary>
        /// Switches the shared selection to single-point picking: it clears the model selection,
        /// allows only points and at most one entity, uses Invert mode, and locks the entity type
        /// so the user cannot change it.
        /// </summary>
        private void prepareToSelect()
        {
            DataCenter.Instance.UnselectAll();

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points, true);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
            SelectionManager.Instance.SelectionMode = SelectionMode.Invert;

            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
        }

        /// <summary>
        /// Runs after the command's IsChecked has already changed. When checked, it starts a pick;
        /// when unchecked, the first selected GmPoint becomes the new origin.
        /// </summary>
        private void selectOriginExecute(object param)
        {
            if (this.SelectOriginCommand.IsChecked)
            {
                this.SelectOriginCommand.Title = this.FinishText;
                this.uncheckAllCommands(this.SelectOriginCommand);
                this.prepareToSelect();
            }
            else //Restore 
            {
                this.SelectOriginCommand.Title = this.SelectText;

                GmPoint point = DataCenter.Instance.GmPoints.FirstOrDefault(p => p.IsSelected);
                // If no point was picked, the origin stays as it was and the selection limits set
                // by prepareToSelect remain in force.
                if (point != null)
                {
                    this.origin = new CcVector3d(point.Location);

                    this.RaisePropertyChanged(() => this.OriginX);
                    this.RaisePropertyChanged(() => this.OriginY);
                    this.RaisePropertyChanged(() => this.OriginZ);

                    // -1 lifts the one-entity limit again; then the selection is cleared and no
                    // entity type stays selectable.
                    SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
                    DataCenter.Instance.UnselectAll();
                    SelectionManager.Instance.SelectNoEntityType();
                }
            }
        }

        /// <summary>
        /// Same pick cycle as the origin, but the stored result is the unit direction from the
        /// current origin to the picked point.
        /// </summary>
        private void selectNormalDirectionExecute(object param)
        {
            if (this.SelectNormalDirectionCommand.IsChecked)
            {
                this.SelectNormalDirectionCommand.Title = this.FinishText;
                this.uncheckAllCommands(this.SelectNormalDirectionCommand);
                this.prepareToSelect();
            }
            else //Restore 
            {
                this.SelectNormalDirectionCommand.Title = this.SelectText;

                GmPoint point = DataCenter.Instance.GmPoints.FirstOrDefault(p => p.IsSelected);
                if (point != null)
                {
                    // Example: origin (1,0,0) and point (1,0,3) give (0,0,3), which is stored as
                    // (0,0,1). Picking the origin point itself gives a zero vector; it is stored
                    // as Zero, and updateAxesExecute later reports it.
                    CcVector3d vector = new CcVector3d(point.X - this.origin.X, point.Y - this.origin.Y, point.Z - this.origin.Z);
                    this.normalDirection = vector.IsZero ? CcVector3d.Zero : vector.ToUnitVector();

                    this.RaisePropertyChanged(() => this.NormalDirectionX);
                    this.RaisePropertyChanged(() => this.NormalDirectionY);
                    this.RaisePropertyChanged(() => this.NormalDirectionZ);

                    SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
                    DataCenter.Instance.UnselectAll();
                    SelectionManager.Instance.SelectNoEntityType();
                }
            }
        }

        /// <summary>
        /// Same cycle as the normal pick; the unit vector from the origin to the picked point
        /// becomes the X axis.
        /// </summary>
        private void selectXAxisDirectionExecute(object param)
        {
            if (this.SelectXAxisDirectionCommand.IsChecked)
            {
                this.SelectXAxisDirectionCommand.Title = this.FinishText;
                this.uncheckAllCommands(this.SelectXAxisDirectionCommand);
                this.prepareToSelect();
            }
            else //Restore 
            {
                this.SelectXAxisDirectionCommand.Title = this.SelectText;

                GmPoint point = DataCenter.Instance.GmPoints.FirstOrDefault(p => p.IsSelected);
                if (point != null)
                {
                    CcVector3d vector = new CcVector3d(point.X - this.origin.X, point.Y - this.origin.Y, point.Z - this.origin.Z);
                    this.xAxisDirection = vector.IsZero ? CcVector3d.Zero : vector.ToUnitVector();

                    this.RaisePropertyChanged(() => this.XAxisDirectionX);
                    this.RaisePropertyChanged(() => this.XAxisDirectionY);
                    this.RaisePropertyChanged(() => this.XAxisDirectionZ);

                    SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
                    DataCenter.Instance.UnselectAll();
                    SelectionManager.Instance.SelectNoEntityType();
                }
            }
        }

        /// <summary>
        /// Same cycle as the normal pick; the unit vector from the origin to the picked point
        /// becomes the Y axis.
        /// </summary>
        private void selectYAxisDirectionExecute(object param)
        {
            if (this.SelectYAxisDirectionCommand.IsChecked)
            {
                this.SelectYAxisDirectionCommand.Title = this.FinishText;
                this.uncheckAllCommands(this.SelectYAxisDirectionCommand);
                this.prepareToSelect();
            }
            else //Restore 
            {
                this.SelectYAxisDirectionCommand.Title = this.SelectText;

                GmPoint point = DataCenter.Instance.GmPoints.FirstOrDefault(p => p.IsSelected);
                if (point != null)
                {
                    CcVector3d vector = new CcVector3d(point.X - this.origin.X, point.Y - this.origin.Y, point.Z - this.origin.Z);
                    this.yAxisDirection = vector.IsZero ? CcVector3d.Zero : vector.ToUnitVector();

                    this.RaisePropertyChanged(() => this.YAxisDirectionX);
                    this.RaisePropertyChanged(() => this.YAxisDirectionY);
                    this.RaisePropertyChanged(() => this.YAxisDirectionZ);

                    SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
                    DataCenter.Instance.UnselectAll();
                    SelectionManager.Instance.SelectNoEntityType();
                }
            }
        }

        /// <summary>
        /// With more than one point, each origin step is the model's bounding-box extent on that
        /// axis; for example, X running from -2 to 3 gives 5. A flat extent, such as all points
        /// sharing one Z, falls back to 0.1. With zero or one point, every step is 0.1.
        /// </summary>
        private void setupIncrementDeltas()
        {
            if (DataCenter.Instance.GmPoints.Count > 1)
            {
                CcBoundingBox bbox = DataCenter.Instance.BoundingBox;

                this.originDeltaX = Math.Abs(bbox.Max.X - bbox.Min.X);
                if (this.originDeltaX == 0)
                    this.originDeltaX = 0.1;
                this.originDeltaY = Math.Abs(bbox.Max.Y - bbox.Min.Y);
                if (this.originDeltaY == 0)
                    this.originDeltaY = 0.1;
                this.originDeltaZ = Math.Abs(bbox.Max.Z - bbox.Min.Z);
                if (this.originDeltaZ == 0)
                    this.originDeltaZ = 0.1;
            }
            else
            {
                this.originDeltaX = 0.1;
                this.originDeltaY = 0.1;
                this.originDeltaZ = 0.1;
            }

            this.axisDelta = 0.1;
        }

        /// <summary>
        /// Clears the three direction tooltips before a new validation; the origin tooltip is left
        /// as it is.
        /// </summary>
        private void collapseAllErrors()
        {
            this.XAxisDirectionErrorToolTip = null;
            this.YAxisDirectionErrorToolTip = null;
            this.NormalDirectionErrorToolTip = null;
        }

        #region EventHandlers
        /// <summary>
        /// Chooses targets the same way ApplyChanges does, lets each one fit its grid to the
        /// model's bounding box, and copies the result back into the panel. With several targets,
        /// the panel ends up showing the last target's values. Nothing is validated here, and the
        /// redraw runs even when the list is empty.
        /// </summary>
        private void adjustAccordingToGeometryExecute(object param)
        {
            List<ViewportSettings> viewportsForSaving = new List<ViewportSettings>();

            if (this.IsUserPreferences)
            {
                viewportsForSaving.Add(this._settingsObject.ViewportSettings);
            }
            else if (this.ApplyOnlyOnActiveViewport)
            {
                ModelViewViewModel modelVM = PreWindowManager.Instance.GetReferencedModelViewVM();
                if (modelVM != null)
                {
                    viewportsForSaving.Add(modelVM.PreScene.Settings);
                }
            }
            else
            {
                var viewsToChangeSettings = PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>();
                if (viewsToChangeSettings.Count() > 0)
                {
                    viewportsForSaving.AddRange(viewsToChangeSettings.Select(vm => vm.PreScene.Settings));
                }
            }

            var boundingBox = DataCenter.Instance.BoundingBox;
            foreach (var settings in viewportsForSaving)
            {
                settings.AdjustGridAccordingToBoundingBox(boundingBox);

                GridLinesDistance = settings.WorkingPlane.GridLinesDistance;

                OriginX = settings.WorkingPlane.Plane.OriginX;
                OriginY = settings.WorkingPlane.Plane.OriginY;
                OriginZ = settings.WorkingPlane.Plane.OriginZ;

                OriginX = settings.WorkingPlane.Plane.OriginX;
                OriginY = settings.WorkingPlane.Plane.OriginY;
                OriginZ = settings.WorkingPlane.Plane.OriginZ;
                // Here the normal is read from Plane.ZAxis, while loadGridPlane reads
                // Plane.Normal.
                XAxisDirectionX = settings.WorkingPlane.Plane.XAxis.X;
                XAxisDirectionY = settings.WorkingPlane.Plane.XAxis.Y;
                XAxisDirectionZ = settings.WorkingPlane.Plane.XAxis.Z;
                YAxisDirectionX = settings.WorkingPlane.Plane.YAxis.X;
                YAxisDirectionY = settings.WorkingPlane.Plane.YAxis.Y;
                YAxisDirectionZ = settings.WorkingPlane.Plane.YAxis.Z;
                NormalDirectionX = settings.WorkingPlane.Plane.ZAxis.X;
                NormalDirectionY = settings.WorkingPlane.Plane.ZAxis.Y;
                NormalDirectionZ = settings.WorkingPlane.Plane.ZAxis.Z;
            }

            PreWindowManager.Instance.RedrawAllViewports(false,true);
        }

        /// <summary>
        /// Rebuilds the axes first, so that with a valid pair the step is OriginOffset times a unit
        /// normal. The parameter's text is parsed as an integer: -1 moves against the normal and
        /// any other integer moves along it. Example: offset 2, normal (0,0,1) and parameter -1
        /// lower the origin's Z by 2.
        /// </summary>
        private void translateAlongNormalExecute(object param)
        {
            this.updateAxesExecute(null);

            bool invert = false;
            if (int.Parse(param.ToString()) == -1)
                invert = true;

            double multiplier = invert ? -this.OriginOffset : this.OriginOffset;

            // Each += goes through the property setter, which raises one notification per
            // component that changes.
            this.OriginX += multiplier * this.NormalDirectionX;
            this.OriginY += multiplier * this.NormalDirectionY;
            this.OriginZ += multiplier * this.NormalDirectionZ;
        }

        /// <summary>
        /// Rebuilds an orthonormal frame from the two directions named by the selected definition.
        /// At most one block runs, because the selection can equal only one pair. Each block
        /// normalizes its pair, reports zero length, tests parallelism only when neither vector is
        /// zero, and overwrites the fields only when the pair is clean.
        /// </summary>
        private void updateAxesExecute(object param)
        {
            this.collapseAllErrors();

            // XAxis_YAxis example: X (2,0,0) and Y (1,1,0) normalize to (1,0,0) and
            // (0.707,0.707,0). The normal is X cross Y = (0,0,1), and Y is then rebuilt as normal
            // cross X = (0,1,0).
            if (!this.IsEnabledNormalDirection)
            {
                CcVector3d nd = this.xAxisDirection.ToUnitVector();
                CcVector3d yad = this.yAxisDirection.ToUnitVector();

                //Validation
                if (nd == CcVector3d.Zero)
                    this.XAxisDirectionErrorToolTip = this.ZeroVectorLengthErrorText;
                if (yad == CcVector3d.Zero)
                    this.YAxisDirectionErrorToolTip = this.ZeroVectorLengthErrorText;

                // A non-zero result from IsParallelTo marks both vectors of the pair.
                if (this.XAxisDirectionErrorToolTip == null && this.YAxisDirectionErrorToolTip == null && nd.IsParallelTo(yad) != 0)
                {
                    this.XAxisDirectionErrorToolTip = this.ParallelVectorsErrorText;
                    this.YAxisDirectionErrorToolTip = this.ParallelVectorsErrorText;
                }

                if (this.XAxisDirectionErrorToolTip == null && this.YAxisDirectionErrorToolTip == null)
                {
                    this.xAxisDirection = nd;
                    this.yAxisDirection = yad;
                    //Fix the axes to orthogonal basis
                    this.normalDirection = CcVector3d.CrossProduct(this.xAxisDirection, this.yAxisDirection).ToUnitVector();
                    // Recomputing Y from the normal and X makes Y exactly perpendicular to X, even
                    // when the typed Y was not.
                    this.yAxisDirection = CcVector3d.CrossProduct(this.normalDirection, this.xAxisDirection).ToUnitVector();
                }
            }

            // Normal_YAxis: X is derived as Y cross normal, then Y is redone as normal cross X, so
            // the normal keeps its direction and Y is only straightened. Example: normal (0,0,1)
            // and Y (0,1,0) give X (1,0,0).
            if (!this.IsEnabledXAxisDirection)
            {
                CcVector3d nd = this.normalDirection.ToUnitVector();
                CcVector3d yad = this.yAxisDirection.ToUnitVector();

                //Validation
                if (nd == CcVector3d.Zero)
                    this.NormalDirectionErrorToolTip = this.ZeroVectorLengthErrorText;
                if (yad == CcVector3d.Zero)
                    this.YAxisDirectionErrorToolTip = this.ZeroVectorLengthErrorText;

                if (this.NormalDirectionErrorToolTip == null && this.YAxisDirectionErrorToolTip == null && nd.IsParallelTo(yad) != 0)
                {
                    this.NormalDirectionErrorToolTip = this.ParallelVectorsErrorText;
                    this.YAxisDirectionErrorToolTip = this.ParallelVectorsErrorText;
                }

                if (this.NormalDirectionErrorToolTip == null && this.YAxisDirectionErrorToolTip == null)
                {
                    this.normalDirection = nd;
                    this.yAxisDirection = yad;
                    //Fix the axes to orthogonal basis
                    this.xAxisDirection = CcVector3d.CrossProduct(this.yAxisDirection, this.normalDirection).ToUnitVector();
                    this.yAxisDirection = CcVector3d.CrossProduct(this.normalDirection, this.xAxisDirection).ToUnitVector();
                }

            }

            // Normal_XAxis: Y is derived as normal cross X, then X is redone as Y cross normal, so
            // the normal keeps its direction. Example: normal (0,0,1) and X (1,0,0) give Y
            // (0,1,0).
            if (!this.IsEnabledYAxisDirection)
            {
                CcVector3d nd = this.normalDirection.ToUnitVector();
                CcVector3d xad = this.xAxisDirection.ToUnitVector();

                //Validation
                if (nd == CcVector3d.Zero)
                    this.NormalDirectionErrorToolTip = this.ZeroVectorLengthErrorText;
                if (xad == CcVector3d.Zero)
                    this.XAxisDirectionErrorToolTip = this.ZeroVectorLengthErrorText;

                if (this.NormalDirectionErrorToolTip == null && this.XAxisDirectionErrorToolTip == null && nd.IsParallelTo(xad) != 0)
                {
                    this.NormalDirectionErrorToolTip = this.ParallelVectorsErrorText;
                    this.XAxisDirectionErrorToolTip = this.ParallelVectorsErrorText;
                }

                if (this.NormalDirectionErrorToolTip == null && this.XAxisDirectionErrorToolTip == null)
                {
                    this.normalDirection = nd;
                    this.xAxisDirection = xad;
                    //Fix the axes to orthogonal basis
                    this.yAxisDirection = CcVector3d.CrossProduct(this.normalDirection, this.xAxisDirection).ToUnitVector();
                    this.xAxisDirection = CcVector3d.CrossProduct(this.yAxisDirection, this.normalDirection).ToUnitVector();
                }
            }

            // Raised unconditionally, so the view reads back all nine components, whether they
            // were rebuilt or kept as typed because of an error.
            this.RaisePropertyChanged(() => this.NormalDirectionX);
            this.RaisePropertyChanged(() => this.NormalDirectionY);
            this.RaisePropertyChanged(() => this.NormalDirectionZ);
            this.RaisePropertyChanged(() => this.XAxisDirectionX);
            this.RaisePropertyChanged(() => this.XAxisDirectionY);
            this.RaisePropertyChanged(() => this.XAxisDirectionZ);
            this.RaisePropertyChanged(() => this.YAxisDirectionX);
            this.RaisePropertyChanged(() => this.YAxisDirectionY);
            this.RaisePropertyChanged(() => this.YAxisDirectionZ);
        }
        #endregion

        /// <summary>
        /// Copies a working plane's grid values, origin, axes, offset and adjustment flag into the
        /// panel through the notifying setters. The normal comes from Plane.Normal, and
        /// ApplyOnlyOnActiveViewport is not touched.
        /// </summary>
        private void loadGridPlane(GridPlane gridPlane)
        {
            this.GridLinesCount = gridPlane.GridLinesCount;
            this.GridLinesDistance = gridPlane.GridLinesDistance;
            this.MajorLineEveryMinorsCount = gridPlane.MajorLinesEveryMinorCount;

            this.OriginX = gridPlane.Plane.OriginX;
            this.OriginY = gridPlane.Plane.OriginY;
            this.OriginZ = gridPlane.Plane.OriginZ;
            this.XAxisDirectionX = gridPlane.Plane.XAxis.X;
            this.XAxisDirectionY = gridPlane.Plane.XAxis.Y;
            this.XAxisDirectionZ = gridPlane.Plane.XAxis.Z;
            this.YAxisDirectionX = gridPlane.Plane.YAxis.X;
            this.YAxisDirectionY = gridPlane.Plane.YAxis.Y;
            this.YAxisDirectionZ = gridPlane.Plane.YAxis.Z;
            this.NormalDirectionX = gridPlane.Plane.Normal.X;
            this.NormalDirectionY = gridPlane.Plane.Normal.Y;
            this.NormalDirectionZ = gridPlane.Plane.Normal.Z;

            this.OriginOffset = gridPlane.OriginOffset;

            this.AutomaticAdjustmentForPredefinedViews = gridPlane.AutomaticAdjustmentForPredefinedViews;
        }

        #endregion
        #endregion
    }
}
