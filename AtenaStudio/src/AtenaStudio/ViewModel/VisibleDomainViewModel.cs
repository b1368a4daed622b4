/*
 * Drives a post-processing panel with two parts: limits for the displayed result values, and up to
 * six clipping planes, each given by three points. The limit mode is mirrored by three option
 * flags. It reaches the PostProcess object at once for CurrentStepMinMax, and through
 * SetLimitCommand otherwise. Changing SelectedClippingPlaneIndex copies one plane's points into
 * the nine Point properties. Their setters write edits back into that plane and, when
 * AutomaticUpdate is on, send all six planes to PostProcess and redraw. Points can also be picked
 * in the scene: with a select toggle checked, a finished area selection copies the first selected
 * node's coordinates into the matching point.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using AtenaStudio.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using RennoVex;
using getDouble=System.Func<double>;
using setDouble=System.Action<double>;

namespace AtenaStudio.ViewModel
{
    public class VisibleDomainViewModel : ActivityControlViewModel
    {
        #region Private fields
        private PostProcessScene scene;
        private PostProcess postProcess;

        private RelayCommand setLimitCommand;
        private double limitValueMin;
        private double limitValueMax;
        private bool valueLimitsOptionOff;
        /// <summary>
        /// These back the three limit option flags. Only the Off getter reads its own flag; the On
        /// and Inverse getters derive their value from valueLimitsOption.
        /// </summary>
        private bool valueLimitsOptionOn;
        private bool valueLimitsOptionInverse;
        private ValueLimitsOptions valueLimitsOption;

        private string currentValueText;

        private double point1X;
        private double point1Y;
        private double point1Z;
        private double point2X;
        private double point2Y;
        private double point2Z;
        private double point3X;
        private double point3Y;
        private double point3Z;
        private int selectedClippingPlaneIndex;

        /// <summary>
        /// Matches the six ClippingPlaneN properties and the switch cases. Plane IDs run from 1 to
        /// 6, while SelectedClippingPlaneIndex runs from 0 to 5.
        /// </summary>
        private static readonly int MAX_CLIPPING_PLANE_COUNT = 6;
        private RelayCommand applyClippingPlanesCommand;
        private RelayCommand invertPlaneCommand;

        private RichCommand selectFirstNodeOnClippingPlaneCommand;
        private RichCommand selectSecondNodeOnClippingPlaneCommand;
        private RichCommand selectThirdNodeOnClippingPlaneCommand;

        private Visibility clippingPlaneBoxVisibility;
        /// <summary>
        /// The plane whose points the Point1X to Point3Z properties currently show and edit. It is
        /// null when the index is outside 0 to 5.
        /// </summary>
        private PlaneDefinition selectedClippingPlane;

        private CutPlanesEditorViewModel cutPlanesEditorDataContext;

        /// <summary>
        /// Null when no structure window was active at construction; area selections are then never
        /// observed.
        /// </summary>
        private SceneControl sceneControl;
        #endregion

        #region Constructor
        public VisibleDomainViewModel(PostProcessScene scene)
            : base(scene)
        {
            this.scene = scene;
            postProcess = this.scene.PostProcessObject;
            // Area-selection events come from the active structure window's scene control. Without
            // an active window, node picking for plane points has no event source.
            var activeWindow = WindowManager.CurrentInstance.StructureWindows.FirstOrDefault(sw => sw.IsActiveDocument);
            if (activeWindow != null)
            {
                sceneControl = activeWindow.structureView.SceneControl;
                sceneControl.SelectAreaFinished += new Action(sceneControl_SelectedArea);
            }
            setLimitCommand = new RelayCommand(new Action<object>(setLimitExecute), new Predicate<object>(setLimitCanExecute));
            // These are assigned through the properties so that ValueLimitsOption ends up equal to
            // the PostProcess setting when it is one of these three options. Choosing
            // CurrentStepMinMax here also writes it back to PostProcess and redraws.
            this.ValueLimitsOptionOff = this.postProcess.ValueLimitsOption == ValueLimitsOptions.CurrentStepMinMax;
            this.ValueLimitsOptionOn = this.postProcess.ValueLimitsOption == ValueLimitsOptions.Manual;
            this.ValueLimitsOptionInverse = this.postProcess.ValueLimitsOption == ValueLimitsOptions.Inverse;
            this.LimitValueMin = this.postProcess.LimitValueMin;
            this.LimitValueMax = this.postProcess.LimitValueMax;
            // CurrentValueText shows "None" when there is no current scalar result type.
            var currentValueInfo = this.postProcess.GetCurrentResultDataType(ResultType.Scalar);
            this.CurrentValueText = String.IsNullOrEmpty(currentValueInfo) ? "None" : StringToNicerStringConverter.Instance.Convert(currentValueInfo);

            cutPlanesEditorDataContext = new CutPlanesEditorViewModel(scene);

            applyClippingPlanesCommand = new RelayCommand(applyClippingPlanesExecute);
            selectFirstNodeOnClippingPlaneCommand = new RichCommand(selectFirstNodeOnClippingPlaneExecute) { Title = "Select" };
            selectSecondNodeOnClippingPlaneCommand = new RichCommand(selectSecondNodeOnClippingPlaneExecute) { Title = "Select" };
            selectThirdNodeOnClippingPlaneCommand = new RichCommand(selectThirdNodeOnClippingPlaneExecute) { Title = "Select" };
            invertPlaneCommand = new RelayCommand(invertPlaneExecute);

            // Builds the six planes from PostProcess and loads the plane at the current index into
            // the Point properties. AutomaticUpdate is held off during that load, so construction
            // does not reapply the planes.
            setupClippingPlanes();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Created in the constructor and disposed in Dispose.
        /// </summary>
        public CutPlanesEditorViewModel CutPlanesEditorDataContext
        {
            get
            {
                return cutPlanesEditorDataContext;
            }
            set
            {
                if (this.cutPlanesEditorDataContext != value)
                {
                    this.cutPlanesEditorDataContext = value;
                    OnPropertyChanged("CutPlanesEditorDataContext");
                }
            }
        }

        /// <summary>
        /// Only CurrentStepMinMax takes effect at once: it is pushed to PostProcess and the scene
        /// is redrawn. Manual and Inverse are held here and reach PostProcess only when
        /// SetLimitCommand runs, together with the min and max.
        /// </summary>
        public ValueLimitsOptions ValueLimitsOption
        {
            get { return valueLimitsOption; }
            set
            {
                if (valueLimitsOption != value)
                {
                    valueLimitsOption = value;
                    if (valueLimitsOption == ValueLimitsOptions.CurrentStepMinMax)
                    {
                        postProcess.ValueLimitsOption = ValueLimitsOptions.CurrentStepMinMax;
                        scene.InvokeRedraw(true, false);
                    }
                    // IsEnabledChangingValueLimits is derived from this option, so it is notified
                    // on every change.
                    OnPropertyChanged(() => IsEnabledChangingValueLimits);
                    OnPropertyChanged("ValueLimitsOption");
                }
            }
        }

        public bool IsEnabledChangingValueLimits
        {
            get { return ValueLimitsOption != ValueLimitsOptions.CurrentStepMinMax; }
        }
        /// <summary>
        /// Setting true selects CurrentStepMinMax. Setting false only clears the flag and leaves
        /// ValueLimitsOption unchanged; the mode changes when another option flag is set true.
        /// </summary>
        public bool ValueLimitsOptionOff
        {
            get { return valueLimitsOptionOff; }
            set
            {
                if (valueLimitsOptionOff != value)
                {
                    valueLimitsOptionOff = value;
                    if (valueLimitsOptionOff)
                    {
                        ValueLimitsOption = ValueLimitsOptions.CurrentStepMinMax;
                    }
                    OnPropertyChanged("ValueLimitsOptionOff");
                }
            }
        }
        /// <summary>
        /// The getter derives its value from ValueLimitsOption, while the setter's change test uses
        /// the valueLimitsOptionOn flag. Setting true switches the option to Manual.
        /// </summary>
        public bool ValueLimitsOptionOn
        {
            get { return this.ValueLimitsOption == ValueLimitsOptions.Manual; }
            set
            {
                if (valueLimitsOptionOn != value)
                {
                    valueLimitsOptionOn = value;
                    if (valueLimitsOptionOn)
                    {
                        ValueLimitsOption = ValueLimitsOptions.Manual;
                    }
                    OnPropertyChanged("ValueLimitsOptionOn");
                }
            }
        }
        /// <summary>
        /// Same pattern as ValueLimitsOptionOn: setting true switches the option to Inverse.
        /// </summary>
        public bool ValueLimitsOptionInverse
        {
            get { return this.ValueLimitsOption == ValueLimitsOptions.Inverse; }
            set
            {
                if (valueLimitsOptionInverse != value)
                {
                    valueLimitsOptionInverse = value;
                    if (valueLimitsOptionInverse)
                    {
                        ValueLimitsOption = ValueLimitsOptions.Inverse;
                    }
                    OnPropertyChanged("ValueLimitsOptionInverse");
                }
            }
        }
        /// <summary>
        /// LimitValueMin and LimitValueMax are held here while edited. PostProcess receives them
        /// only in setLimitExecute.
        /// </summary>
        public double LimitValueMin
        {
            get { return limitValueMin; }
            set
            {
                if (limitValueMin != value)
                {
                    limitValueMin = value;
                    OnPropertyChanged("LimitValueMin");
                }
            }
        }

        public double LimitValueMax
        {
            get { return limitValueMax; }
            set
            {
                if (limitValueMax != value)
                {
                    limitValueMax = value;
                    OnPropertyChanged("LimitValueMax");
                }
            }
        }

        public ICommand SetLimitCommand
        {
            get { return setLimitCommand; }
        }

        public string CurrentValueText
        {
            get { return currentValueText; }
            set
            {
                if (currentValueText != value)
                {
                    currentValueText = value;
                    OnPropertyChanged("CurrentValueText");
                }
            }
        }

        /// <summary>
        /// Filled by setupClippingPlanes with plane IDs 1 to 6. Assigning one raises no
        /// notification, so replacing a plane does not refresh bindings by itself.
        /// </summary>
        public PlaneDefinition ClippingPlane1 { get; set; }
        public PlaneDefinition ClippingPlane2 { get; set; }
        public PlaneDefinition ClippingPlane3 { get; set; }
        public PlaneDefinition ClippingPlane4 { get; set; }
        public PlaneDefinition ClippingPlane5 { get; set; }
        public PlaneDefinition ClippingPlane6 { get; set; }

        public ICommand ApplyClippingPlanesCommand
        {
            get { return applyClippingPlanesCommand; }
        }

        public ICommand SelectFirstNodeOnClippingPlaneCommand
        {
            get { return selectFirstNodeOnClippingPlaneCommand; }
        }
        public ICommand SelectSecondNodeOnClippingPlaneCommand
        {
            get { return selectSecondNodeOnClippingPlaneCommand; }
        }
        public ICommand SelectThirdNodeOnClippingPlaneCommand
        {
            get { return selectThirdNodeOnClippingPlaneCommand; }
        }

        public ICommand InvertPlaneCommand
        {
            get { return invertPlaneCommand; }
        }

        /// <summary>
        /// Every Point setter takes the same steps: store the value, copy it into
        /// SelectedClippingPlane and mark UpdateNeeded, apply all planes if AutomaticUpdate is on,
        /// then notify. The plane therefore already holds the new coordinate when
        /// applyClippingPlanesExecute reads it. Re-entry stops there, because that method reloads
        /// the Point values from the same plane; they compare equal, so the setters do nothing.
        /// </summary>
        public double Point1X
        {
            get { return point1X; }
            set
            {
                if (point1X != value)
                {
                    point1X = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point1X = point1X;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        // Each coordinate applies separately. Picking a node with AutomaticUpdate
                        // on therefore applies the planes three times, once per axis.
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point1X");
                }
            }
        }
        public double Point1Y
        {
            get { return point1Y; }
            set
            {
                if (point1Y != value)
                {
                    point1Y = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point1Y = point1Y;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point1Y");
                }
            }
        }
        public double Point1Z
        {
            get { return point1Z; }
            set
            {
                if (point1Z != value)
                {
                    point1Z = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point1Z = point1Z;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point1Z");
                }
            }
        }

        public double Point2X
        {
            get { return point2X; }
            set
            {
                if (point2X != value)
                {
                    point2X = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point2X = point2X;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point2X");
                }
            }
        }
        public double Point2Y
        {
            get { return point2Y; }
            set
            {
                if (point2Y != value)
                {
                    point2Y = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point2Y = point2Y;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point2Y");
                }
            }
        }
        public double Point2Z
        {
            get { return point2Z; }
            set
            {
                if (point2Z != value)
                {
                    point2Z = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point2Z = point2Z;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point2Z");
                }
            }
        }

        public double Point3X
        {
            get { return point3X; }
            set
            {
                if (point3X != value)
                {
                    point3X = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point3X = point3X;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point3X");
                }
            }
        }
        public double Point3Y
        {
            get { return point3Y; }
            set
            {
                if (point3Y != value)
                {
                    point3Y = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point3Y = point3Y;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point3Y");
                }
            }
        }
        public double Point3Z
        {
            get { return point3Z; }
            set
            {
                if (point3Z != value)
                {
                    point3Z = value;
                    if (SelectedClippingPlane != null)
                    {
                        SelectedClippingPlane.Point3Z = point3Z;
                        SelectedClippingPlane.UpdateNeeded = true;
                    }
                    if (this.AutomaticUpdate)
                    {
                        applyClippingPlanesExecute(null);
                    }
                    OnPropertyChanged("Point3Z");
                }
            }
        }

        /// <summary>
        /// Zero-based: index 0 selects ClippingPlane1 (ID 1), and index 5 selects ClippingPlane6.
        /// Any other value clears the selection and zeroes the points. The Point values are
        /// reloaded before the index change is announced.
        /// </summary>
        public int SelectedClippingPlaneIndex
        {
            get { return selectedClippingPlaneIndex; }
            set
            {
                if (selectedClippingPlaneIndex != value)
                {
                    selectedClippingPlaneIndex = value;
                    updateSelectedClippingPlane();
                    OnPropertyChanged("SelectedClippingPlaneIndex");
                }
            }
        }

        /// <summary>
        /// Only the reference changes here. The Point properties are refreshed from it by
        /// updateSelectedClippingPlane.
        /// </summary>
        public PlaneDefinition SelectedClippingPlane
        {
            get { return selectedClippingPlane; }
            set
            {
                if (selectedClippingPlane != value)
                {
                    selectedClippingPlane = value;
                    OnPropertyChanged("SelectedClippingPlane");
                }
            }
        }

        public Visibility ClippingPlaneBoxVisibility
        {
            get { return clippingPlaneBoxVisibility; }
            set
            {
                if (clippingPlaneBoxVisibility != value)
                {
                    clippingPlaneBoxVisibility = value;
                    OnPropertyChanged("ClippingPlaneBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Visible only while the deformed model is drawn. No change notification is raised, so the
        /// value is read whenever a binding evaluates it.
        /// </summary>
        public Visibility ClippingPlaneInfoVisibility
        {
            get
            {
                if (!scene.PostProcessObject.DrawDeformedModel)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Read straight from PostProcess, without change notification.
        /// </summary>
        public double DeltaX { get { return postProcess.PlanesDeltaX; } }
        public double DeltaY { get { return postProcess.PlanesDeltaY; } }
        public double DeltaZ { get { return postProcess.PlanesDeltaZ; } }

        /// <summary>
        /// Stored on PostProcess rather than in this view model. updateSelectedClippingPlane and
        /// invertPlaneExecute switch it off temporarily and restore the previous value.
        /// </summary>
        public bool AutomaticUpdate
        {
            get
            {
                return postProcess.ClippingAutomaticUpdatePosition;
            }
            set
            {
                if (postProcess.ClippingAutomaticUpdatePosition != value)
                {
                    postProcess.ClippingAutomaticUpdatePosition = value;
                    OnPropertyChanged("ClippingAutomaticUpdatePosition");
                }
            }
        }
        #endregion

        #region Command executions
        /// <summary>
        /// Commits the held option and both limits to PostProcess together, then redraws.
        /// setLimitCanExecute disables it while CurrentStepMinMax is selected, because that mode is
        /// already pushed by the ValueLimitsOption setter.
        /// </summary>
        private void setLimitExecute(object param)
        {
            this.postProcess.ValueLimitsOption = ValueLimitsOption;
            this.postProcess.LimitValueMin = LimitValueMin;
            this.postProcess.LimitValueMax = LimitValueMax;
            scene.InvokeRedraw(true, false);
        }

        private bool setLimitCanExecute(object param)
        {
            return ValueLimitsOption != ValueLimitsOptions.CurrentStepMinMax;
        }
        private void setupClippingPlanes()
        {
            // Keyed by plane ID. ToDictionary throws ArgumentException if PostProcess returns two
            // planes with the same ID, and planes with IDs outside 1 to 6 are never picked up.
            var currentClippingPlanesDict = postProcess.GetCurrentClippingPlanes().ToDictionary(cp => cp.ID);
            for (int i = 1; i <= MAX_CLIPPING_PLANE_COUNT; i++)
            {
                PlaneDefinition clippingPlane;
                if (currentClippingPlanesDict.ContainsKey(i))
                {
                    clippingPlane = currentClippingPlanesDict[i];
                }
                else
                {
                    // A missing ID gets a new disabled plane, so each of the six slots holds a
                    // plane before anything is selected or applied.
                    clippingPlane = new PlaneDefinition(i)
                    {
                        IsEnabled = false
                    };
                }
                switch (i)
                {
                    case 1:
                        ClippingPlane1 = clippingPlane;
                        break;
                    case 2:
                        ClippingPlane2 = clippingPlane;
                        break;
                    case 3:
                        ClippingPlane3 = clippingPlane;
                        break;
                    case 4:
                        ClippingPlane4 = clippingPlane;
                        break;
                    case 5:
                        ClippingPlane5 = clippingPlane;
                        break;
                    case 6:
                        ClippingPlane6 = clippingPlane;
                        break;
                }
            }
            // Loads the plane at the current index into the Point properties, now that all slots
            // are filled.
            updateSelectedClippingPlane();
        }
        #endregion

        #region Handling of selection of nodes

        /// <summary>
        /// Runs after each finished area selection in the scene and does nothing unless a select
        /// toggle is checked. The toggle commands keep at most one checked, so normally only one
        /// point receives the first selected node's coordinates. x, y and z are read before any
        /// assignment, so an apply triggered by the X setter does not change what the Y and Z
        /// setters receive.
        /// </summary>
        void sceneControl_SelectedArea()
        {
            if (!selectFirstNodeOnClippingPlaneCommand.IsChecked && !selectSecondNodeOnClippingPlaneCommand.IsChecked && !selectThirdNodeOnClippingPlaneCommand.IsChecked)
            {
                return;
            }
            double x = 0, y = 0, z = 0;
            if (selectFirstNodeOnClippingPlaneCommand.IsChecked)
            {
                // When no node is selected, the point keeps its previous values.
                var succes = getSelectedNodeCoordinates(out x, out y, out z);
                if (succes)
                {
                    Point1X = x;
                    Point1Y = y;
                    Point1Z = z;
                }
            }
            if (selectSecondNodeOnClippingPlaneCommand.IsChecked)
            {
                var succes = getSelectedNodeCoordinates(out x, out y, out z);
                if (succes)
                {
                    Point2X = x;
                    Point2Y = y;
                    Point2Z = z;
                }
            }
            if (selectThirdNodeOnClippingPlaneCommand.IsChecked)
            {
                var succes = getSelectedNodeCoordinates(out x, out y, out z);
                if (succes)
                {
                    Point3X = x;
                    Point3Y = y;
                    Point3Z = z;
                }
            }
        }

        /// <summary>
        /// Keeps this toggle's IsChecked state while clearing the other two. It then enters
        /// node-selection mode if the toggle is checked and leaves it otherwise; the second and
        /// third commands work the same way.
        /// </summary>
        private void selectFirstNodeOnClippingPlaneExecute(object param)
        {
            uncheckAllSelectCommands(selectFirstNodeOnClippingPlaneCommand);
            if (selectFirstNodeOnClippingPlaneCommand.IsChecked)
            {
                prepareToSelect();
                return;
            }
            recoverFromSelect();
        }

        private void selectSecondNodeOnClippingPlaneExecute(object param)
        {
            uncheckAllSelectCommands(selectSecondNodeOnClippingPlaneCommand);
            if (selectSecondNodeOnClippingPlaneCommand.IsChecked)
            {
                prepareToSelect();
                return;
            }
            recoverFromSelect();
        }

        private void selectThirdNodeOnClippingPlaneExecute(object param)
        {
            uncheckAllSelectCommands(selectThirdNodeOnClippingPlaneCommand);
            if (selectThirdNodeOnClippingPlaneCommand.IsChecked)
            {
                prepareToSelect();
                return;
            }
            recoverFromSelect();
        }

        /// <summary>
        /// Puts the scene into post-processing selection of single nodes.
        /// PostProcessScene.SelectionEnabled is static, so the flag is not tied to this scene
        /// instance.
        /// </summary>
        private void prepareToSelect()
        {
            PostProcessScene.SelectionEnabled = true;
            Scene.ControlMode = SceneControlMode.SelectPost;
            scene.SelectionMode = SelectionMode.SelectNode;
        }
        /// <summary>
        /// Resets the control mode and disables selection, but leaves scene.SelectionMode as
        /// prepareToSelect set it.
        /// </summary>
        private void recoverFromSelect()
        {
            Scene.ControlMode = SceneControlMode.None;
            PostProcessScene.SelectionEnabled = false;
        }

        /// <summary>
        /// Only the first selected node is used, and its deformed coordinates are read when the
        /// deformed model is drawn. The redraw happens before the read. With nothing selected it
        /// returns false and zeros.
        /// </summary>
        private bool getSelectedNodeCoordinates(out double x, out double y, out double z)
        {
            var selectedNodes = postProcess.GetSelectedNodes();
            if (selectedNodes.Count > 0)
            {
                scene.InvokeRedraw(true, false);
                postProcess.GetNodeCoordinates(selectedNodes[0], postProcess.DrawDeformedModel, out x, out y, out z);
                return true;
            }
            else
            {
                x = y = z = 0;
                return false;
            }
        }
        #endregion

        #region Clipping plane commands

        /// <summary>
        /// Reloads the Point values from the selected plane, then sends all six planes to
        /// PostProcess, enabled or not. It then clears the node selection, ends node picking and
        /// redraws. Because picking ends here, a point picked with AutomaticUpdate on also turns
        /// its select toggle off.
        /// </summary>
        private void applyClippingPlanesExecute(object param)
        {
            updateSelectedClippingPlane();
            var planes = new List<PlaneDefinition>()
            {
                ClippingPlane1,
                ClippingPlane2,
                ClippingPlane3,
                ClippingPlane4,
                ClippingPlane5,
                ClippingPlane6
            };
            postProcess.SetClippingPlanes(planes);
            postProcess.ClearSelection(SelectionMode.SelectNode);
            uncheckAllSelectCommands();
            recoverFromSelect();
            scene.InvokeRedraw(true, false);
        }

        /// <summary>
        /// Swaps point 2 and point 3, which reverses the winding of the three points.
        /// AutomaticUpdate is off during the six assignments so that no half-swapped plane is
        /// applied; for example, right after Point3X = Point2X both points share the same X. The
        /// planes are applied once at the end if AutomaticUpdate was on.
        /// </summary>
        private void invertPlaneExecute(object param)
        {
            uncheckAllSelectCommands();
            recoverFromSelect();

            var oldAutomaticUpdate = AutomaticUpdate;
            AutomaticUpdate = false;
            double tmpValue;
            // exchange 3. and 2. coordinates
            tmpValue = Point3X; Point3X = Point2X; Point2X = tmpValue;
            tmpValue = Point3Y; Point3Y = Point2Y; Point2Y = tmpValue;
            tmpValue = Point3Z; Point3Z = Point2Z; Point2Z = tmpValue;
            AutomaticUpdate = oldAutomaticUpdate;
            if (AutomaticUpdate)
            {
                applyClippingPlanesExecute(null);
            }
        }

        /// <summary>
        /// SelectedClippingPlane is assigned before the Point values are copied, so the Point
        /// setters write each value back into the plane it came from rather than into the
        /// previously selected plane. AutomaticUpdate is held off so that these nine assignments do
        /// not each apply the planes.
        /// </summary>
        private void updateSelectedClippingPlane()
        {
            var oldAutomaticUpdate = AutomaticUpdate;
            AutomaticUpdate = false;
            switch (selectedClippingPlaneIndex)
            {
                case 0:
                    SelectedClippingPlane = ClippingPlane1;
                    ClippingPlaneBoxVisibility = Visibility.Visible;
                    break;
                case 1:
                    SelectedClippingPlane = ClippingPlane2;
                    ClippingPlaneBoxVisibility = Visibility.Visible;
                    break;
                case 2:
                    SelectedClippingPlane = ClippingPlane3;
                    ClippingPlaneBoxVisibility = Visibility.Visible;
                    break;
                case 3:
                    SelectedClippingPlane = ClippingPlane4;
                    ClippingPlaneBoxVisibility = Visibility.Visible;
                    break;
                case 4:
                    SelectedClippingPlane = ClippingPlane5;
                    ClippingPlaneBoxVisibility = Visibility.Visible;
                    break;
                case 5:
                    SelectedClippingPlane = ClippingPlane6;
                    ClippingPlaneBoxVisibility = Visibility.Visible;
                    break;
                default:
                    SelectedClippingPlane = null;
                    ClippingPlaneBoxVisibility = Visibility.Collapsed;
                    break;

            }
            // With no plane selected, the nine values are zeroed, and the setters have no plane to
            // write them to.
            if (SelectedClippingPlane != null)
            {
                Point1X = SelectedClippingPlane.Point1X;
                Point1Y = SelectedClippingPlane.Point1Y;
                Point1Z = SelectedClippingPlane.Point1Z;
                Point2X = SelectedClippingPlane.Point2X;
                Point2Y = SelectedClippingPlane.Point2Y;
                Point2Z = SelectedClippingPlane.Point2Z;
                Point3X = SelectedClippingPlane.Point3X;
                Point3Y = SelectedClippingPlane.Point3Y;
                Point3Z = SelectedClippingPlane.Point3Z;
            }
            else { Point1X = Point1Y = Point1Z = Point2X = Point2Y = Point2Z = Point3X = Point3Y = Point3Z = 0; }
            AutomaticUpdate = oldAutomaticUpdate;
        }

        /// <summary>
        /// Clears all three select toggles, then restores the state of except, so the toggle that
        /// was just used keeps its state. The notifications for the command properties refresh any
        /// bindings to them.
        /// </summary>
        private void uncheckAllSelectCommands(RichCommand except = null)
        {
            bool exceptValue = false;
            if (except != null)
            {
                exceptValue = except.IsChecked;
            }
            selectFirstNodeOnClippingPlaneCommand.IsChecked = false;
            selectSecondNodeOnClippingPlaneCommand.IsChecked = false;
            selectThirdNodeOnClippingPlaneCommand.IsChecked = false;
            if (except != null)
            {
                except.IsChecked = exceptValue;
            }
            OnPropertyChanged("SelectFirstNodeOnClippingPlaneCommand");
            OnPropertyChanged("SelectSecondNodeOnClippingPlaneCommand");
            OnPropertyChanged("SelectThirdNodeOnClippingPlaneCommand");
        }

        #endregion

        /// <summary>
        /// Unhooks the scene's area-selection handler so the scene control no longer references
        /// this view model, disposes the nested cut-planes editor, then lets the base drop
        /// PropertyChanged subscribers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (sceneControl != null)
                sceneControl.SelectAreaFinished -= sceneControl_SelectedArea;
            this.cutPlanesEditorDataContext.Dispose();
            base.Dispose(disposing);
        }
    }
}
