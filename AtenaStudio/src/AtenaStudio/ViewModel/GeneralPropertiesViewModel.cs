/*
 * Stages the drawing settings of one post-process scene so that a bound view can edit them, and
 * pushes them back to the scene and its PostProcess object on demand. The constructor finds the
 * structure window showing the scene, builds the option lists and then calls setupProperties,
 * which copies every current value into this object's fields. No property setter writes to
 * postProcess or scene; setters only store the value and raise a change notification, so edits
 * stay here until ApplyChanges copies all of them back in one pass. A few values are converted in
 * both directions: the face transparency level is stored as one minus the PostProcess value, the
 * nullable 3D flag maps to the integers 0, 1 and 2, and colours move between Color values and ARGB
 * component arrays.
 */
namespace AtenaStudio.ViewModel {
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Media;
    using AtenaStudio.ObjectModel;
    using AtenaStudio.UserInterface;
    using AtenaStudio.Graphics;    
    using AtenaStudio.Utils;
    using OpenTK;
    using Xceed.Wpf.Toolkit;
    using RennoVex;

    /// <summary>
    /// View model of general properties window
    /// </summary>
    public class GeneralPropertiesViewModel : ViewModelBase {
        private Project project;
        /// <summary>
        /// Target of ApplyChanges for scene-level settings such as redraw mode, light position and
        /// background texture; postProcess is taken from this scene's PostProcessObject and
        /// receives the remaining settings.
        /// </summary>
        private PostProcessScene scene;
        private PostProcess postProcess;
        /// <summary>
        /// Stays null when no structure window in the window manager shows this scene;
        /// setupProperties then falls back to a default title, and ApplyChanges skips writing the
        /// title.
        /// </summary>
        private StructureWindow structureWindow;

        private bool showLegend;
        private bool lightsOn;
        private bool invertBackgroundColor;
        private int fontSize;
        private float lineWidth;
        private int quadraticsSize;
        private bool useVBO;
        private bool showAxes;
        private bool showAxisCross;
        private bool showAxisCrossInRight;
        private bool cacheOutputData;
        private int maxNumberOfCachedItems;
        /// <summary>
        /// Nullable so that a three-state check box can bind to it; the value, null included, is
        /// passed straight to IsEnabledFaceTransparency in ApplyChanges.
        /// </summary>
        private bool? faceTransparencyEnabled;
        /// <summary>
        /// Holds one minus PostProcess.FaceTransparencyLevel, so a stored 0.25 is shown here as
        /// 0.75 and converted back the same way on apply.
        /// </summary>
        private float faceTransparencyLevel;
        private bool showInternalFaces;
        private bool showHiddenSymbols;
        /// <summary>
        /// Three-state value: null means auto, false means no, true means yes; ApplyChanges and
        /// setupProperties map these to and from the integers 1, 0 and 2.
        /// </summary>
        private bool? show1dBeamsAnd2dShellsAs3dObjects;
        private bool fixedViewPosition;
        private float lightPositionX;
        private float lightPositionY;
        private float lightPositionZ;
        private float lineWidth1DElements;
        /// <summary>
        /// Backs IsEnabledForceRedraw; CanUseVBO also reads it, so VBO use is only offered while
        /// forced redraw is on.
        /// </summary>
        private bool isEnabledStructureRedraw;
        private StructureWindowRedrawMode currentStructureWindowRedrawMode;
        /// <summary>
        /// The colour fields are filled from ARGB components in setupProperties and split back into
        /// components in ApplyChanges; the colour properties only hold them in between.
        /// </summary>
        private Color crackSurfaceColor;
        private Color crackOutlineColor;
        private Color crackInIPsColor;
        private Color legendBackgroundColor;
        private bool isLegendVertical;
        private bool showCracksAsDepressions;
        private bool showInactiveElements;
        private bool showGCodePath;
        private string windowTitle;
        private bool showBackgroundTexture;
        private bool keepAspectRatioOfBackgroundTexture;
        private string backgroundTexturePath;
        private double backgroundTextureTransparency;
        private SelectMethods selectMethod;

        /// <summary>
        /// Constructs the GeneralPropertiesViewModel instance
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="project"></param>
        public GeneralPropertiesViewModel(PostProcessScene scene, Project project) {
            this.project = project;
            this.scene = scene;
            // Reading PostProcessObject requires a non-null scene; a null scene throws here before
            // anything else is set up.
            this.postProcess = scene.PostProcessObject;

            // Takes the first structure window whose Scene equals the given scene; break stops at
            // that match, and if none matches structureWindow keeps its default null.
            foreach (StructureWindow item in WindowManager.CurrentInstance.StructureWindows) {
                if (item.Scene == scene) {
                    structureWindow = item;
                    break;
                }
            }

            // The command opens a file dialog and only stages the chosen path in
            // BackgroundTexturePath; nothing reaches the scene until ApplyChanges.
            BrowseBackgroundTextureCommand = new RelayCommand(browseBackgroundTextureExecute);

            // The current FontSize is appended so that a non-standard value still appears among
            // the choices; Distinct removes it again if it is already listed, and OrderBy puts it
            // in place. With FontSize 17 the list gets 17 between 16 and 18; with FontSize 12 the
            // list is unchanged.
            AvailableFontSizes = new int[] { 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, postProcess.FontSize }.Distinct().OrderBy(x => x).ToArray();
            // One list serves both line-width selections, so both current values are appended; for
            // example LineWidth 2.5 and LineWidth1DElements 2 add only 2.5, placed between 2 and
            // 3.
            AvailableLineWidthValues = new float[] { 1, 2, 3, 4, 6, 8, 10, postProcess.LineWidth, postProcess.LineWidth1DElements }.Distinct().OrderBy(x => x).ToArray();
            // Same rule as for font sizes: the current QuadraticsSize is added, de-duplicated and
            // sorted into the standard sizes.
            AvailableQuadraticsSizes = new int[] { 1, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 25, 30, postProcess.QuadraticsSize }.Distinct().OrderBy(x => x).ToArray();
            // The current cache limit is merged into the offered values the same way, so a stored
            // 7 appears between 6 and 8.
            AvailableMaxNumberOfCachedItems = new int[] { 3, 4, 5, 6, 8, 10, 15, 20, 50, postProcess.MaxCachedOutputItemsCount }.Distinct().OrderBy(x => x).ToArray();
            // The redraw mode choices come from the helper's list of StructureWindowRedrawMode
            // values rather than from a fixed array.
            AvailableStructureWindowRedrawModes = HelperFunctions.GetValuesOfEnum<StructureWindowRedrawMode>();

            // Must run after the window lookup, because it reads structureWindow.Title; it also
            // fills AvailableSelectMethods, which the constructor does not set.
            setupProperties();
        }

        /// <summary>
        /// colors that are offered
        /// </summary>
        public static ObservableCollection<ColorItem> StandardColors => Graphics.ColorScale.ColorScale.StandardColors; 

        /// <summary>
        /// if to enable structure redraw after each model parameter change
        /// </summary>
        public bool IsEnabledForceRedraw {
            get { return isEnabledStructureRedraw; }
            // Unlike the other setters, this one also touches other staged values, and the order
            // matters: the reset happens before the notification for this property.
            set {
                if (isEnabledStructureRedraw != value) {
                    isEnabledStructureRedraw = value;

                    // Turning forced redraw off resets LightsOn, CacheOutputData and UseVBO to the
                    // values stored in postProcess, discarding any unapplied edits of those three
                    // settings; turning it on changes nothing else.
                    if (!isEnabledStructureRedraw) {
                        // update UI
                        LightsOn = postProcess.LightsOn;
                        CacheOutputData = postProcess.CacheOutputData;
                        UseVBO = postProcess.UseVBO;
                    }

                    OnPropertyChanged("IsEnabledForceRedraw");
                }
            }
        }

        /// <summary>
        /// title of structure window
        /// </summary>
        public string WindowTitle {
            get { return windowTitle; }
            set {
                // Each setter compares before assigning, so assigning the same value raises no
                // PropertyChanged; this pattern repeats for the properties below.
                if (windowTitle != value) {
                    windowTitle = value;
                    OnPropertyChanged("WindowTitle");
                }
            }
        }

        /// <summary>
        /// if to show color scale legend
        /// </summary>
        public bool ShowLegend {
            get { return showLegend; }
            set {
                // The staged value goes to postProcess.DrawLegend in ApplyChanges.
                if (showLegend != value) {
                    showLegend = value;
                    OnPropertyChanged("ShowLegend");
                }
            }
        }

        /// <summary>
        /// if to show color scale legend vertically
        /// </summary>
        public bool IsLegendVertical {
            get { return isLegendVertical; }
            set {
                if (isLegendVertical != value) {
                    isLegendVertical = value;
                    OnPropertyChanged("IsLegendVertical");
                }
            }
        }

        /// <summary>
        /// if to show internal hidden faces
        /// </summary>
        public bool ShowInternalFaces {
            get { return showInternalFaces; }
            set {
                if (showInternalFaces != value) {
                    showInternalFaces = value;
                    OnPropertyChanged("ShowInternalFaces");
                }
            }
        }

        /// <summary>
        /// if to show cracks as depressions
        /// </summary>
        public bool ShowCracksAsDepressions {
            get { return showCracksAsDepressions; }
            set {
                if (showCracksAsDepressions != value) {
                    showCracksAsDepressions = value;
                    OnPropertyChanged("ShowCracksAsDepressions");
                }
            }
        }

        /// <summary>
        /// if to show hidden symbols
        /// </summary>
        public bool ShowHiddenSymbols {
            get { return showHiddenSymbols; }
            set {
                if (showHiddenSymbols != value) {
                    showHiddenSymbols = value;
                    OnPropertyChanged("ShowHiddenSymbols");
                }
            }
        }

        /// <summary>
        /// if to show 3d tubes instead of 1d lines and if to show 3d shell instead of 2d plains, null for auto
        /// </summary>
        public bool? Show1dBeamsAnd2dShellsAs3dObjects {
            get { return show1dBeamsAnd2dShellsAs3dObjects; }
            set {
                // Nullable comparison also counts a move between null and false as a change, so
                // switching from auto to no raises the notification.
                if (show1dBeamsAnd2dShellsAs3dObjects != value) {
                    show1dBeamsAnd2dShellsAs3dObjects = value;
                    OnPropertyChanged("Show1dBeamsAnd2dShellsAs3dObjects");
                }
            }
        }

        /// <summary>
        /// if to set lights on while structure is drawing
        /// </summary>
        public bool LightsOn {
            get { return lightsOn; }
            set {
                if (lightsOn != value) {
                    lightsOn = value;
                    OnPropertyChanged("LightsOn");
                }
            }
        }

        /// <summary>
        /// if to invert background color
        /// </summary>
        public bool InvertBackgroundColor {
            get { return invertBackgroundColor; }
            set {
                if (invertBackgroundColor != value) {
                    invertBackgroundColor = value;
                    OnPropertyChanged("InvertBackgroundColor");
                }
            }
        }

        /// <summary>
        /// available font sizes
        /// </summary>
        public int[] AvailableFontSizes { get; private set; }

        /// <summary>
        /// font size selection
        /// </summary>
        public int FontSize {
            get { return fontSize; }
            set {
                if (fontSize != value) {
                    fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        /// <summary>
        /// available line widths
        /// </summary>
        public float[] AvailableLineWidthValues { get; private set; }

        /// <summary>
        /// line width selection
        /// </summary>
        public float LineWidth {
            get { return lineWidth; }
            set {
                // Exact float comparison; any difference, however small, counts as a change and
                // raises the notification.
                if (lineWidth != value) {
                    lineWidth = value;
                    OnPropertyChanged("LineWidth");
                }
            }
        }

        /// <summary>
        /// line width selection for 1d elements
        /// </summary>
        public float LineWidth1DElements {
            get { return lineWidth1DElements; }
            set {
                if (lineWidth1DElements != value) {
                    lineWidth1DElements = value;
                    OnPropertyChanged("LineWidth1DElements");
                }
            }
        }

        /// <summary>
        /// available quadratics sizes
        /// </summary>
        public int[] AvailableQuadraticsSizes { get; private set; }

        /// <summary>
        /// quadratics size seletion
        /// </summary>
        public int QuadraticsSize {
            get { return quadraticsSize; }
            set {
                if (quadraticsSize != value) {
                    quadraticsSize = value;
                    OnPropertyChanged("QuadraticsSize");
                }
            }
        }

        /// <summary>
        /// if to show model areas with zero thickness
        /// </summary>
        public bool ShowInactiveElements {
            get { return showInactiveElements; }
            set {
                if (showInactiveElements != value) {
                    showInactiveElements = value;
                    OnPropertyChanged("ShowInactiveElements");
                }
            }
        }

        /// <summary>
        /// if to show gcode path
        /// </summary>
        public bool ShowGCodePath {
            get { return showGCodePath; }
            set {
                if (showGCodePath != value) {
                    showGCodePath = value;
                    // Raises the notification through the expression overload instead of a string
                    // name, so the name follows a renamed property.
                    RaisePropertyChanged(() => ShowGCodePath);
                }
            }
        }

        /// <summary>
        /// if to cache output data in memory, it speeds up stage changes
        /// </summary>
        public bool CacheOutputData {
            get {
                return cacheOutputData;
            }
            set {
                if (cacheOutputData != value) {
                    cacheOutputData = value;
                    OnPropertyChanged("CacheOutputData");
                }
            }
        }

        /// <summary>
        /// available values of max number of cached output data (of individual stages)
        /// </summary>
        public int[] AvailableMaxNumberOfCachedItems { get; private set; }

        /// <summary>
        /// maximum number of cached output data (of individual stages)  in memory
        /// </summary>
        public int MaxNumberOfCachedItems {
            get {
                return maxNumberOfCachedItems;
            }
            set {
                if (maxNumberOfCachedItems != value) {
                    maxNumberOfCachedItems = value;
                    OnPropertyChanged("MaxNumberOfCachedItems");
                }
            }
        }

        /// <summary>
        /// indication if can use Vertex Buffer Objects, which speeds up redrawing, but needs more memory and is available only on moderne graphic cards
        /// </summary>
        public bool CanUseVBO {
            // Computed on each read from postProcess support and the forced-redraw flag; nothing
            // caches it.
            get { return postProcess.CanUseVBO && IsEnabledForceRedraw; }
        }

        /// <summary>
        /// if to use Vertex Buffer Objects, which speeds up redrawing, but needs more memory and is available only on moderne graphic cards
        /// </summary>
        public bool UseVBO {
            get {
                return useVBO;
            }
            set {
                if (useVBO != value) {
                    useVBO = value;
                    OnPropertyChanged("UseVBO");
                }
            }
        }

        /// <summary>
        /// tooltip of UseVBO field
        /// </summary>
        public string UseVBOToolTip {
            get {
                // The tooltip text depends only on whether postProcess supports VBOs, not on the
                // forced-redraw flag that CanUseVBO also checks.
                if (postProcess.CanUseVBO) {
                    return "Turns on Vertex Buffer Object for drawing structure (Warning: requires more memory!)";
                } else {
                    return "Vertex Buffer Object cannot be turned on for drawing structure, because your graphic card doesn't support it.";
                }
            }
        }

        /// <summary>
        /// if to show axes
        /// </summary>
        public bool ShowAxes {
            get { return showAxes; }
            set {
                if (showAxes != value) {
                    showAxes = value;
                    OnPropertyChanged("ShowAxes");
                }
            }
        }

        /// <summary>
        /// if to show cross on x and y axes through all the 3d graphic window
        /// </summary>
        public bool ShowAxisCross {
            get { return showAxisCross; }
            set {
                if (showAxisCross != value) {
                    showAxisCross = value;
                    OnPropertyChanged("ShowAxisCross");
                }
            }
        }

        /// <summary>
        /// if to show cross on x and y axes through all the 3d graphic window
        /// </summary>
        public bool ShowAxisCrossInRight {
            get { return showAxisCrossInRight; }
            set {
                if (showAxisCrossInRight != value) {
                    showAxisCrossInRight = value;
                    OnPropertyChanged("ShowAxisCrossInRight");
                }
            }
        }

        /// <summary>
        /// available modes of redraw
        /// </summary>
        public StructureWindowRedrawMode[] AvailableStructureWindowRedrawModes { get; private set; }

        /// <summary>
        /// mode of redraw
        /// </summary>
        public StructureWindowRedrawMode CurrentStructureWindowRedrawMode {
            get {
                return currentStructureWindowRedrawMode;
            }
            set {
                if (currentStructureWindowRedrawMode != value) {
                    currentStructureWindowRedrawMode = value;
                    OnPropertyChanged("CurrentStructureWindowRedrawMode");
                }
            }
        }

        /// <summary>
        /// color of crack surface
        /// </summary>
        public Color CrackSurfaceColor {
            get { return crackSurfaceColor; }
            set {
                if (crackSurfaceColor != value) {
                    crackSurfaceColor = value;
                    OnPropertyChanged("CrackSurfaceColor");
                }
            }
        }

        /// <summary>
        /// color for crack outlines
        /// </summary>
        public Color CrackOutlineColor {
            get { return crackOutlineColor; }
            set {
                if (crackOutlineColor != value) {
                    crackOutlineColor = value;
                    OnPropertyChanged("CrackOutlineColor");
                }
            }
        }

        /// <summary>
        /// color for crack lines in IPs
        /// </summary>
        public Color CrackInIPsColor {
            get { return crackInIPsColor; }
            set {
                if (crackInIPsColor != value) {
                    crackInIPsColor = value;
                    OnPropertyChanged("CrackInIPsColor");
                }
            }
        }

        /// <summary>
        /// color of legend background
        /// </summary>
        public Color LegendBackgroundColor {
            get { return legendBackgroundColor; }
            set {
                if (legendBackgroundColor != value) {
                    legendBackgroundColor = value;
                    OnPropertyChanged("LegendBackgroundColor");
                }
            }
        }


        /// <summary>
        /// if to enable face transparency
        /// </summary>
        public bool? FaceTransparencyEnabled {
            get { return faceTransparencyEnabled; }
            set {
                if (faceTransparencyEnabled != value) {
                    faceTransparencyEnabled = value;
                    OnPropertyChanged("FaceTransparencyEnabled");
                }
            }
        }


        /// <summary>
        /// level of face transparency
        /// </summary>
        public float FaceTransparencyLevel {
            get { return faceTransparencyLevel; }
            set {
                // Holds the inverted level (see the field); the value shown here is not the one
                // postProcess stores.
                if (faceTransparencyLevel != value) {
                    faceTransparencyLevel = value;
                    OnPropertyChanged("FaceTransparencyLevel");
                }
            }
        }

        /// <summary>
        /// if to keeps the point, which structure is rotated around, at same location in 3d window
        /// </summary>
        public bool FixedViewPosition {
            get { return fixedViewPosition; }
            set {
                if (fixedViewPosition != value) {
                    fixedViewPosition = value;
                    OnPropertyChanged("FixedViewPosition");
                }
            }
        }

        /// <summary>
        /// x coordinate of a light
        /// </summary>
        public float LightPositionX {
            get { return lightPositionX; }
            set {
                // The three light coordinates are combined with W = 0 into scene.LightPosition by
                // ApplyChanges.
                if (lightPositionX != value) {
                    lightPositionX = value;
                    OnPropertyChanged("LightPositionX");
                }
            }
        }

        /// <summary>
        /// y coordinate of a light
        /// </summary>
        public float LightPositionY {
            get { return lightPositionY; }
            set {
                if (lightPositionY != value) {
                    lightPositionY = value;
                    OnPropertyChanged("LightPositionY");
                }
            }
        }

        /// <summary>
        /// z coordinate of a light
        /// </summary>
        public float LightPositionZ {
            get { return lightPositionZ; }
            set {
                if (lightPositionZ != value) {
                    lightPositionZ = value;
                    OnPropertyChanged("LightPositionZ");
                }
            }
        }

        /// <summary>
        /// if to show background texture
        /// </summary>
        public bool ShowBackgroundTexture {
            get { return showBackgroundTexture; }
            set {
                if (showBackgroundTexture != value) {
                    showBackgroundTexture = value;
                    // The background texture properties notify through expression overloads; their
                    // values go to the scene, not to postProcess, in ApplyChanges.
                    OnPropertyChanged(() => ShowBackgroundTexture);
                }
            }
        }

        /// <summary>
        /// path to background image
        /// </summary>
        public string BackgroundTexturePath {
            get { return backgroundTexturePath; }
            set {
                if (backgroundTexturePath != value) {
                    backgroundTexturePath = value;
                    OnPropertyChanged(() => BackgroundTexturePath);
                }
            }
        }

        /// <summary>
        /// if to keep aspect ratio of background texture
        /// </summary>
        public bool KeepAspectRatioOfBackgroundTexture {
            get { return keepAspectRatioOfBackgroundTexture; }
            set {
                if (keepAspectRatioOfBackgroundTexture != value) {
                    keepAspectRatioOfBackgroundTexture = value;
                    OnPropertyChanged(() => KeepAspectRatioOfBackgroundTexture);
                }
            }
        }

        /// <summary>
        /// command for browsing background texture
        /// </summary>
        public RelayCommand BrowseBackgroundTextureCommand { get; private set; }

        /// <summary>
        /// transparency of background texture
        /// </summary>
        public double BackgroundTextureTransparency {
            get { return backgroundTextureTransparency; }
            set {
                // Passed to scene.BackgroundTextureTransparency unchanged, unlike the face
                // transparency level, which is inverted.
                if (backgroundTextureTransparency != value) {
                    backgroundTextureTransparency = value;
                    OnPropertyChanged(() => BackgroundTextureTransparency);
                }
            }
        }

        /// <summary>
        /// how to select pointed item
        /// </summary>
        public SelectMethods SelectMethod {
            get { return selectMethod; }
            set {
                if (selectMethod != value) {
                    selectMethod = value;
                    OnPropertyChanged(() => SelectMethod);
                }
            }
        }


        /// <summary>
        /// available methods of selecting item
        /// </summary>
        public SelectMethods[] AvailableSelectMethods { get; private set; }

        /// <summary>
        /// applies changes on post process instances
        /// </summary>
        public void ApplyChanges() {
            // Writes every staged value back unconditionally, whether or not it was edited, so
            // calling this twice has the same effect as calling it once.
            postProcess.DrawLegend = ShowLegend;
            postProcess.LightsOn = LightsOn;
            postProcess.InvertBackgroundColor = InvertBackgroundColor;
            postProcess.FontSize = FontSize;
            postProcess.LineWidth = LineWidth;
            postProcess.QuadraticsSize = QuadraticsSize;
            postProcess.ShowInactiveElements = ShowInactiveElements;
            postProcess.ShowGCodePath = ShowGCodePath;
            postProcess.CacheOutputData = CacheOutputData;
            postProcess.MaxCachedOutputItemsCount = MaxNumberOfCachedItems;
            postProcess.UseVBO = UseVBO;
            postProcess.ShowAxes = ShowAxes;
            postProcess.ShowAxisCross = ShowAxisCross;
            postProcess.ShowAxisCrossInRight = ShowAxisCrossInRight;
            postProcess.ShowCracksAsDepressions = ShowCracksAsDepressions;
            
            postProcess.IsEnabledFaceTransparency = FaceTransparencyEnabled;
            // Reverses the inversion done in setupProperties: a level of 0.3 here writes 0.7 to
            // postProcess.
            postProcess.FaceTransparencyLevel = 1f - FaceTransparencyLevel;
            postProcess.ShowHiddenFaces = ShowInternalFaces;
            postProcess.ShowHiddenSymbols = ShowHiddenSymbols;
            // Maps the three-state flag to postProcess's integer code: null gives 1 (auto), true
            // gives 2 (yes), false gives 0 (no).
            if (!Show1dBeamsAnd2dShellsAs3dObjects.HasValue) {
                postProcess.Show1dBeamsAnd2dShellsAs3dObjects = 1; // auto
            } else if (Show1dBeamsAnd2dShellsAs3dObjects.Value) {
                postProcess.Show1dBeamsAnd2dShellsAs3dObjects = 2; // yes
            } else {
                postProcess.Show1dBeamsAnd2dShellsAs3dObjects = 0; // no
            }
            postProcess.FixViewCenterCoords = FixedViewPosition;
            // Reads the fields directly, which hold the same values as the LightPosition
            // properties; only X, Y and Z are edited here, and W is always written as 0.
            scene.LightPosition = new Vector4(lightPositionX, lightPositionY, lightPositionZ, 0);
            postProcess.LineWidth1DElements = LineWidth1DElements;

            scene.RedrawMode = CurrentStructureWindowRedrawMode;
            // Scene-level redraw settings are applied together, after all postProcess values above
            // are set.
            scene.IsEnabledForceRedraw = IsEnabledForceRedraw;

            // Going by the alpha-first order that ArgbToColor takes in setupProperties, the arrays
            // hold alpha at index 0 followed by red, green and blue.
            double[] crackSurfaceColors = HelperFunctions.ColorToArgb(crackSurfaceColor);
            double[] crackOutlineColors = HelperFunctions.ColorToArgb(crackOutlineColor);
            double[] crackInIPsColors = HelperFunctions.ColorToArgb(crackInIPsColor);
            // The crack colour setters take red, green, blue and then alpha, hence the index order
            // 1, 2, 3, 0.
            postProcess.setCrackSurfaceColor(crackSurfaceColors[1], crackSurfaceColors[2], crackSurfaceColors[3], crackSurfaceColors[0]);
            postProcess.setCrackOutlineColor(crackOutlineColors[1], crackOutlineColors[2], crackOutlineColors[3], crackOutlineColors[0]);
            postProcess.setCrackInIPsColor(crackInIPsColors[1], crackInIPsColors[2], crackInIPsColors[3], crackInIPsColors[0]);

            // Background texture settings are scene properties; the path is written even while
            // ShowBackgroundTexture is false.
            scene.ShowBackgroundTexture = ShowBackgroundTexture;
            scene.BackgroundTexturePath = BackgroundTexturePath;
            scene.KeepAspectRatioOfBackgroundTexture = KeepAspectRatioOfBackgroundTexture;
            scene.BackgroundTextureTransparency = BackgroundTextureTransparency;

            double[] legendBackgroundColors = HelperFunctions.ColorToArgb(legendBackgroundColor);
            // Here the four components are passed in the array's own index order 0 to 3.
            postProcess.setLegendBackgroundColor(legendBackgroundColors[0], legendBackgroundColors[1], legendBackgroundColors[2], legendBackgroundColors[3]);
            postProcess.IsLegendVertical = IsLegendVertical;
            postProcess.SelectMethod = SelectMethod;

            // Without a matching window an edited WindowTitle has nowhere to go and is dropped.
            if (structureWindow != null) {
                structureWindow.Title = WindowTitle;
            }
        }


        /// <summary>
        /// Copies current scene and postProcess state into the staged values, mostly through the
        /// public setters, so each value that differs from the field default raises
        /// PropertyChanged; the four colours are written straight to their fields and raise none.
        /// </summary>
        private void setupProperties() {
            // initialization of selections
            WindowTitle = structureWindow != null ? structureWindow.Title : "Structure";
            // Set first. Because the field starts as false, the setter only acts when the scene
            // value is true, so its reset branch cannot run during setup.
            IsEnabledForceRedraw = scene.IsEnabledForceRedraw;
            ShowLegend = postProcess.DrawLegend;
            IsLegendVertical = postProcess.IsLegendVertical;
            LightsOn = postProcess.LightsOn;
            InvertBackgroundColor = postProcess.InvertBackgroundColor;
            FontSize = postProcess.FontSize;
            LineWidth = postProcess.LineWidth;
            QuadraticsSize = postProcess.QuadraticsSize;
            CacheOutputData = postProcess.CacheOutputData;
            MaxNumberOfCachedItems = postProcess.MaxCachedOutputItemsCount;
            ShowInactiveElements = postProcess.ShowInactiveElements;
            ShowGCodePath = postProcess.ShowGCodePath;

            // Any stored code other than 0 or 1 is treated as yes; since ApplyChanges only writes
            // 0, 1 or 2, an unexpected code such as 3 becomes 2 after the next apply.
            if (postProcess.Show1dBeamsAnd2dShellsAs3dObjects == 0) {
                Show1dBeamsAnd2dShellsAs3dObjects = false; // no
            } else if (postProcess.Show1dBeamsAnd2dShellsAs3dObjects == 1) {
                Show1dBeamsAnd2dShellsAs3dObjects = null; // auto
            } else {
                Show1dBeamsAnd2dShellsAs3dObjects = true; // yes
            }

            ShowBackgroundTexture = scene.ShowBackgroundTexture;
            BackgroundTexturePath = scene.BackgroundTexturePath;
            KeepAspectRatioOfBackgroundTexture = scene.KeepAspectRatioOfBackgroundTexture;
            BackgroundTextureTransparency = scene.BackgroundTextureTransparency;
            // Read after IsEnabledForceRedraw, so the staged UseVBO matches postProcess whatever
            // the redraw flag was.
            UseVBO = postProcess.UseVBO;
            ShowAxes = postProcess.ShowAxes;
            ShowAxisCross = postProcess.ShowAxisCross;
            ShowAxisCrossInRight = postProcess.ShowAxisCrossInRight;
            ShowCracksAsDepressions = postProcess.ShowCracksAsDepressions;
            
            FaceTransparencyEnabled = postProcess.IsEnabledFaceTransparency;
            // Inverted on the way in, so 0.7 stored in postProcess is shown as 0.3, matching the
            // reverse step in ApplyChanges.
            FaceTransparencyLevel = 1 - postProcess.FaceTransparencyLevel;
            ShowInternalFaces = postProcess.ShowHiddenFaces;
            ShowHiddenSymbols = postProcess.ShowHiddenSymbols;
            
            FixedViewPosition = postProcess.FixViewCenterCoords;
            // The W component of the scene light position is not staged; ApplyChanges replaces it
            // with 0.
            LightPositionX = scene.LightPosition.X;
            LightPositionY = scene.LightPosition.Y;
            LightPositionZ = scene.LightPosition.Z;
            LineWidth1DElements = postProcess.LineWidth1DElements;

            CurrentStructureWindowRedrawMode = scene.RedrawMode;

            // ArgbToColor takes alpha first and then red, green and blue, the reverse of the crack
            // setters' argument order used in ApplyChanges.
            legendBackgroundColor = HelperFunctions.ArgbToColor(postProcess.LegendBackgroundAlpha, postProcess.LegendBackgroundRed, postProcess.LegendBackgroundGreen, postProcess.LegendBackgroundBlue);
            crackSurfaceColor = HelperFunctions.ArgbToColor(postProcess.CrackSurfaceAlpha, postProcess.CrackSurfaceRed, postProcess.CrackSurfaceGreen, postProcess.CrackSurfaceBlue);
            crackOutlineColor = HelperFunctions.ArgbToColor(postProcess.CrackOutlineAlpha, postProcess.CrackOutlineRed, postProcess.CrackOutlineGreen, postProcess.CrackOutlineBlue);
            crackInIPsColor = HelperFunctions.ArgbToColor(postProcess.CrackInIPsAlpha, postProcess.CrackInIPsRed, postProcess.CrackInIPsGreen, postProcess.CrackInIPsBlue);

            SelectMethod = postProcess.SelectMethod;

            // The select method choices are built here, after SelectMethod is set, rather than in
            // the constructor with the other option lists.
            AvailableSelectMethods = HelperFunctions.GetValuesOfEnum<SelectMethods>();
        }

        /// <summary>
        /// Lets the user pick one existing image file; only BackgroundTexturePath is changed, and
        /// ShowBackgroundTexture stays as it was.
        /// </summary>
        private void browseBackgroundTextureExecute(object param) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;
            dialog.Title = "Set background texture";
            dialog.Filter = "Image file|*.png;*.jpg;*.bmp";
            // On cancel the current path is kept; on OK the chosen file name replaces it and
            // raises the notification if it differs.
            if (dialog.ShowDialog() == DialogResult.OK) {
                BackgroundTexturePath = dialog.FileName;
            }
        }
    }
}
