/*
 * Renders a range of analysis steps into an AVI video, or into a single preview frame, by
 * combining a screenshot of the structure scene with screenshots of the enabled diagram displays
 * placed around or inside it. While the dialog is open, its settings live in instance properties.
 * They are copied into static defaults that outlive each instance, and Serialize and
 * DeserializeFrom write and read those defaults as one XML element. The constructor builds the
 * frame resolutions, loads saved settings only on the first construction, snapshots the scene
 * state with SaveState, and may then render a first preview. Rendering runs on a BackgroundWorker
 * that loads each step's model, hands activation and image composition to the UI dispatcher, and
 * writes the frames with SharpAvi; the completion handler then restores the colour scales and
 * diagram state. Most setters that change the picture call UpdateFramePreview, which reruns the
 * first, active or last frame preview that was last chosen.
 */
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using Microsoft.Win32;
using SharpAvi;
using SharpAvi.Codecs;
using SharpAvi.Output;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Timers;
using RennoVex;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Derives from DialogViewModel and overrides its OK handling and its SaveState/RestoreState
    /// pair, so that accepting the dialog reverts the scene styling and step memory flags captured
    /// at construction.
    /// </summary>
    public class AnimationCreatorViewModel : DialogViewModel
    {
        #region Serialization
        /// <summary>
        /// Captions swapped onto the start/cancel command by the WorkInProgress setter, so a single
        /// button both starts a render and interrupts it.
        /// </summary>
        private static readonly string CreateAnimationString = "Create new animation";
        private static readonly string CancelAnimationString = "Interrupt process";
        /// <summary>
        /// Static defaults outlive each dialog instance: initProperties copies them into the
        /// instance, saveStaticProperties copies edits back, and Serialize/DeserializeFrom persist
        /// them. The quality value reaches the MJPEG stream only when compression is enabled;
        /// otherwise 100 is used.
        /// </summary>
        private static int defaultQualityValue = 85;
        private static double defaultFpsValue = 10.0;
        private static bool defaultEnableCompression = true;
        /// <summary>
        /// Null until a size is known. initFrameResolutions then picks 800 pixels wide with the
        /// scene's aspect ratio, and Serialize omits the attribute while the value is null.
        /// </summary>
        private static int? defaultVideoWidth = null;
        private static int? defaultVideoHeight = null;
        private static bool defaultFixColorScaleAndCamera = true;
        private static bool defaultFixEvolution1DDisplacement = true;
        private static bool defaultFixVectorMaxLength = true;
        private static bool defaultFixTensorMaxLength = true;
        private static bool defaultKeepAspectRatio = true;
        /// <summary>
        /// Static, so only the first constructed instance asks the project for saved settings;
        /// later instances reuse whatever the static defaults hold at that time.
        /// </summary>
        private static bool wasDeserialized = false;
        /// <summary>
        /// Template diagram displays and frame resolutions. Instances work on copies, so edits in
        /// an open dialog reach these lists only when saveStaticProperties runs.
        /// </summary>
        private static List<DiagramDisplay> defaultDiagramDisplays;
        private static DiagramDisplay defaultSelectedDiagramDisplay;
        private static List<FrameResolution> defaultFrameResolutions;
        private static FrameResolution defaultSelectedFrameResolution;

        /// <summary>
        /// Writes one AnimationSettings element with every default as an attribute. FpsValue goes
        /// through XmlConvert so its decimal separator does not depend on culture; the other
        /// numbers and booleans use ToString and are read back through XAttribute casts. The
        /// resolution is written as a title plus a size, because loading looks it up by title and
        /// the size may have been edited.
        /// </summary>
        public static void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("AnimationSettings");

            writer.WriteAttributeString("QualityValue", defaultQualityValue.ToString());
            writer.WriteAttributeString("FpsValue", XmlConvert.ToString(defaultFpsValue));
            writer.WriteAttributeString("EnableCompression", defaultEnableCompression.ToString());

            if (defaultVideoWidth.HasValue)
            {
                writer.WriteAttributeString("VideoWidth", defaultVideoWidth.Value.ToString());
            }

            if (defaultVideoHeight.HasValue)
            {
                writer.WriteAttributeString("VideoHeight", defaultVideoHeight.Value.ToString());
            }

            writer.WriteAttributeString("FixColorScaleAndCamera", defaultFixColorScaleAndCamera.ToString());
            writer.WriteAttributeString("FixEvolution1DDisplacement", defaultFixEvolution1DDisplacement.ToString());
            writer.WriteAttributeString("FixVectorMaxLength", defaultFixVectorMaxLength.ToString());
            writer.WriteAttributeString("FixTensorMaxLength", defaultFixTensorMaxLength.ToString());

            if (defaultSelectedFrameResolution != null)
            {
                writer.WriteAttributeString("FrameResolutionTitle", defaultSelectedFrameResolution.Title);
                writer.WriteAttributeString("FrameResolutionWidth", defaultSelectedFrameResolution.Width.ToString());
                writer.WriteAttributeString("FrameResolutionHeight", defaultSelectedFrameResolution.Height.ToString());
            }

            writer.WriteAttributeString("KeepAspectRatio", defaultKeepAspectRatio.ToString());

            // The diagrams go in as a child element only after all attributes, because XmlWriter
            // accepts attributes only before element content.
            serializeDiagrams(writer, defaultDiagramDisplays, defaultSelectedDiagramDisplay);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes nothing while no diagram template list exists, so no Diagrams element appears.
        /// Each display serializes itself and is told, by reference equality, whether it is the
        /// selected one.
        /// </summary>
        private static void serializeDiagrams(XmlWriter writer, List<DiagramDisplay> diagrams, DiagramDisplay selectedDiagram)
        {
            if (diagrams == null)
                return;

            writer.WriteStartElement("Diagrams");
            foreach (var diagram in diagrams)
            {
                diagram.Serialize(writer, diagram == selectedDiagram);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Overwrites only the defaults whose attributes are present and leaves the rest at their
        /// current values. The frame resolution lookup searches defaultFrameResolutions, so
        /// initFrameResolutions must run first, as the constructor ensures. A title not found there
        /// is ignored along with its width and height.
        /// </summary>
        public static void DeserializeFrom(XElement element, object viewModel)
        {
            XAttribute attrib = element.Attribute("QualityValue");
            if (attrib != null)
            {
                // XAttribute's explicit numeric and boolean casts throw a FormatException on text
                // that does not parse, so a malformed attribute stops the load at that point.
                defaultQualityValue = (int)attrib;
            }

            attrib = element.Attribute("FpsValue");
            if (attrib != null)
            {
                defaultFpsValue = (double)attrib;
            }

            attrib = element.Attribute("EnableCompression");
            if (attrib != null)
            {
                defaultEnableCompression = (bool)attrib;
            }
            
            attrib = element.Attribute("VideoWidth");
            if (attrib != null)
            {
                defaultVideoWidth = (int)attrib;
            }

            attrib = element.Attribute("VideoHeight");
            if (attrib != null)
            {
                defaultVideoHeight = (int)attrib;
            }

            attrib = element.Attribute("FixColorScaleAndCamera");
            if (attrib != null)
            {
                defaultFixColorScaleAndCamera = (bool)attrib;
            }

            attrib = element.Attribute("FixEvolution1DDisplacement");
            if (attrib != null)
            {
                defaultFixEvolution1DDisplacement = (bool)attrib;
            }

            attrib = element.Attribute("FixVectorMaxLength");
            if (attrib != null)
            {
                defaultFixVectorMaxLength = (bool)attrib;
            }

            attrib = element.Attribute("FixTensorMaxLength");
            if (attrib != null)
            {
                defaultFixTensorMaxLength = (bool)attrib;
            }

            attrib = element.Attribute("FrameResolutionTitle");
            if (attrib != null)
            {
                // Matches by title and then edits the matched entry in place, so a stored size is
                // applied to whichever entry carries that title, a named preset included.
                var resolution = defaultFrameResolutions.FirstOrDefault(r => r.Title == attrib.Value);
                if (resolution != null)
                {
                    defaultSelectedFrameResolution = resolution;

                    attrib = element.Attribute("FrameResolutionHeight");
                    if (attrib != null)
                    {
                        resolution.Height = (int)attrib;
                    }

                    attrib = element.Attribute("FrameResolutionWidth");
                    if (attrib != null)
                    {
                        resolution.Width = (int)attrib;
                    }
                }
            }

            attrib = element.Attribute("KeepAspectRatio");
            if (attrib != null)
            {
                defaultKeepAspectRatio = (bool)attrib;
            }

            // The view model is passed on with an as-cast, so diagram displays receive null when
            // the caller passes an object of any other type.
            deserializeDiagrams(element, ref defaultDiagramDisplays, ref defaultSelectedDiagramDisplay, viewModel as AnimationCreatorViewModel);
        }

        /// <summary>
        /// Replaces the list only when a Diagrams element exists, and drops entries whose
        /// deserialization returns null. When several entries are flagged as selected, the last one
        /// wins; when none is, selectedDisplay keeps its earlier value.
        /// </summary>
        private static void deserializeDiagrams(XElement element, ref List<DiagramDisplay> diagramDisplays, ref DiagramDisplay selectedDisplay, AnimationCreatorViewModel viewModel)
        {
            var elements = element.Element("Diagrams");
            if (elements != null)
            {
                diagramDisplays = new List<DiagramDisplay>();
                foreach (var diagramElement in elements.Elements("Diagram"))
                {
                    var diagram = DiagramDisplay.DeserializeFrom(diagramElement, viewModel, out bool isSelected);
                    if (diagram != null)
                    {
                        diagramDisplays.Add(diagram);
                        if (isSelected)
                        {
                            selectedDisplay = diagram;
                        }
                    }
                }
            }
        }
        #endregion Serialization

        /// <summary>
        /// Pixel gap around diagram images during layout; each non-empty group also adds it once to
        /// the width and height sums.
        /// </summary>
        private readonly int diagramMargin = 4;
        /// <summary>
        /// Amount each translate command adds to or subtracts from the scene offset, as a
        /// percentage of the scene control's size.
        /// </summary>
        private readonly double translateDeltaInProcents = 3.0;
        /// <summary>
        /// Result files whose size, in whole megabytes, is below this value count as small enough
        /// to keep loaded; see keepFileInMemory.
        /// </summary>
        private readonly double keepInMemoryDefaultMaxSize = 30.0; //[MB]
        /// <summary>
        /// Number of diagram display slots created when no template list exists yet.
        /// </summary>
        private readonly int MaxShownDiagrams = 6;

        private AnalysisStep[] stepsToAnimate;
        private SceneControl sceneControlToGrab;
        private RichCommand startCancelAnimationCommand;
        private RelayCommand browseForOutputFileCommand;
        private RelayCommand showVideoCommand;
        private RelayCommand showFirstFrameCommand;
        private RelayCommand showActiveFrameCommand;
        private RelayCommand showLastFrameCommand;
        private RelayCommand testingCommand;
        private RelayCommand sceneTranslateLeftCommand;
        private RelayCommand sceneTranslateRightCommand;
        private RelayCommand sceneTranslateDownCommand;
        private RelayCommand sceneTranslateUpCommand;
        private bool enableCompression;
        private int qualityValue;
        private int progressValue = 0;
        private bool workInProgress = false;
        private bool fixColorScaleAndCamera = false;
        private bool canUpdatePreviewAutomatically = false;
        private bool shownFirstFrame = false;
        private bool shownActiveFrame = false;
        private bool shownLastFrame = false;
        private bool keepAspectRatio = false;
        /// <summary>
        /// True while the constructor runs. Setters check it so they do not render previews against
        /// a half-built dialog.
        /// </summary>
        private bool initializing = false;
        /// <summary>
        /// Keep-in-memory flags as they were before the constructor changed them; RestoreState
        /// writes them back.
        /// </summary>
        private bool savedKeepInMemoryFirstStep = false;
        private bool savedKeepInMemoryActiveStep = false;
        private bool savedKeepInMemoryLastStep = false;
        /// <summary>
        /// Set while FixesInActiveStep flips all four fix flags, so the individual setters skip
        /// their previews and a single preview runs afterwards.
        /// </summary>
        private bool isBatchOfFixesInActiveStep = false;
        private double fpsValue;
        private string videoLength;
        private string outputFilename;
        /// <summary>
        /// One-shot scene offsets. setupCamera applies them and resets them to zero, so each
        /// translate command moves the view once by its delta.
        /// </summary>
        private double translateXInProcents = 0;
        private double translateYInProcents = 0;
        /// <summary>
        /// Zoom percentage that setupCamera applies once and then resets to zero.
        /// </summary>
        private double scaleValue;
        private BackgroundWorker backgroundWorker;
        private Dispatcher dispatcher;
        private Bitmap frameBitmap;
        private WaitCursor waitCursor;
        private Visibility animationProgressVisibility;
        private FrameResolution selectedFrameResolution;
        private DiagramDisplay selectedDiagramDisplay;
        /// <summary>
        /// The scene's shared post-processing object. Several properties read and write it
        /// directly, so their changes show in the live scene as well as in the video.
        /// </summary>
        private RennoVex.PostProcess postProcess;
        /// <summary>
        /// Scene styling captured by SaveState and written back by RestoreState.
        /// </summary>
        private int savedFontSize;
        private float savedLineWidth;
        private float savedLineWidth1DElements;
        private int savedQuadraticsSize;
        /// <summary>
        /// Step that was active when the dialog opened. It sets the active-frame preview and
        /// decides which diagram screenshots are reused from recordings and which are taken fresh.
        /// </summary>
        private AnalysisStep initialActiveStep;
        /// <summary>
        /// Most recent step handled by the render loop. It is written on the worker thread and
        /// deactivated before the next render or when the initial step is reactivated.
        /// </summary>
        private AnalysisStep lastAnimatedStep;
        private ObservableCollection<DiagramDisplay> availableDiagramDisplays;
        private ObservableCollection<FrameResolution> availableFrameResolutions;
        /// <summary>
        /// Debounce timer for ScaleValue: each change restarts it, so a preview is rendered only
        /// once, 600 ms after the last change.
        /// </summary>
        private Timer delayTimer;
        /// <summary>
        /// The order of calls matters. The commands come first, then the frame resolutions, then
        /// the one-time settings load (which looks resolutions up by title), then initProperties.
        /// SaveState runs before the keep-in-memory flags are changed, so RestoreState can return
        /// the steps to their original flags.
        /// </summary>
        public AnimationCreatorViewModel(AnalysisStep[] stepsToAnimate, SceneControl sceneControlToGrab, Dispatcher dispatcher)
        {
            initializing = true;

            this.stepsToAnimate = stepsToAnimate;
            this.dispatcher = dispatcher;
            this.sceneControlToGrab = sceneControlToGrab;
            postProcess = sceneControlToGrab.Scene.PostProcessObject;
            isBatchOfFixesInActiveStep = false;
            delayTimer = new Timer();
            delayTimer.Interval = 600; // milliseconds
            delayTimer.AutoReset = false; // Stops it from repeating
            // Elapsed fires on a thread-pool thread, so the preview is passed to the application
            // dispatcher, which checks initializing and the auto-update flag again at that moment.
            delayTimer.Elapsed += (s, e) => Application.Current.Dispatcher.Invoke(() =>
            {
                if (!this.initializing && this.CanUpdatePreviewAutomatically)
                    this.UpdateFramePreview();
            });
            initialActiveStep = Analysis.Current.ActiveStep;

            //Init commands
            startCancelAnimationCommand = new RichCommand(startCancelAnimationExecute, startCancelAnimationCanExecute)
            {
                Title = CreateAnimationString
            };
            showVideoCommand = new RelayCommand(showVideoExecute, showVideoCanExecute);
            browseForOutputFileCommand = new RelayCommand(browseForOutputFileExecute);
            showFirstFrameCommand = new RelayCommand(showFirstFrameExecute, showFrameCanExecute);
            showActiveFrameCommand = new RelayCommand(showActiveFrameExecute, showFrameCanExecute);
            showLastFrameCommand = new RelayCommand(showLastFrameExecute, showFrameCanExecute);
            sceneTranslateLeftCommand = new RelayCommand(sceneTranslateLeftExecute);
            sceneTranslateRightCommand = new RelayCommand(sceneTranslateRightExecute);
            sceneTranslateDownCommand = new RelayCommand(sceneTranslateDownExecute);
            sceneTranslateUpCommand = new RelayCommand(sceneTranslateUpExecute);
            testingCommand = new RelayCommand(testingExecute);

            //Load static properties
            initFrameResolutions();

            // Only the first instance asks the project to load saved settings, and the project
            // calls DeserializeFrom back with this instance.
            if (!wasDeserialized)
            {
                Action<XElement, object> deserializeAction = (element, viewModel) => DeserializeFrom(element, viewModel);
                Analysis.Current.ParentProject.LoadAnimationSettings(deserializeAction, this);
                wasDeserialized = true;
            }

            initProperties();

            //Save stete of the actummve structure window for possible undo operatuon
            SaveState();

            // Each edge step is kept in memory if it already was, or if its result file is under
            // the size threshold. Example: a 12 MB result file on the first step sets its flag to
            // true even if it was false, and SaveState has already recorded the false.
            KeepInMemoryFirstStep = stepsToAnimate.First().KeepModelInMemory ||
                                    keepFileInMemory(stepsToAnimate.First().ResultFile);

            KeepInMemoryLastStep = stepsToAnimate.Last().KeepModelInMemory ||
                                   keepFileInMemory(stepsToAnimate.Last().ResultFile);

            // Without an active step the flag is set to false.
            KeepInMemoryActiveStep = initialActiveStep != null && (initialActiveStep.ModelInMemory ||
                                     keepFileInMemory(initialActiveStep.ResultFile));

            initializing = false;

            // The first preview uses the active frame when that button is visible, that is when
            // the active step is inside the range and is not the last step; otherwise it uses the
            // last frame.
            if (CanUpdatePreviewAutomatically)
            {
                if (ShowActiveFrameButtonVisibility == Visibility.Visible)
                {
                    ShownActiveFrame = true;
                }
                else
                {
                    ShownLastFrame = true;
                }
                UpdateFramePreview();
            }
        }

        /// <summary>
        /// Resets per-dialog state and copies the static defaults into the instance. The properties
        /// set here fire their setters, but the initializing flag keeps those setters from
        /// rendering previews.
        /// </summary>
        private void initProperties()
        {
            ShownFirstFrame = false;
            ShownActiveFrame = false;
            ShownLastFrame = false;
            ProgressValue = 0;
            this.TranslateXInProcents = 0.0;
            this.TranslateYInProcents = 0.0;
            this.ScaleValue = 0.0;

            FontSize = sceneControlToGrab.Scene.PostProcessObject.FontSize; // Default

            // The scene's current value is added so the drop-down always contains it. Example: a
            // current font size of 17 is placed between 16 and 18, while a size of 14 is removed
            // as a duplicate.
            AvailableFontSizes = new int[] { 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, postProcess.FontSize }.OrderBy(x => x).Distinct().ToArray();
            AvailableLineWidthValues = new float[] { 1f, 2f, 3f, 4f, 6f, 8f, 10f, postProcess.LineWidth, postProcess.LineWidth1DElements }.Distinct().OrderBy(x => x).ToArray();
            AvailableQuadraticsSizes = new int[] { 1, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 25, 30, postProcess.QuadraticsSize }.Distinct().OrderBy(x => x).ToArray();

            // Deferred query: each Count() or enumeration walks the window manager's diagram
            // windows again, so the result reflects windows opened or closed later.
            AvailableDiagrams = WindowManager.CurrentInstance.DiagramWindows.Where(dw => dw.Diagram != null).Select(dw => dw.Diagram);
            // Diagram templates are created only when at least one diagram window shows a diagram.
            if (AvailableDiagrams != null && AvailableDiagrams.Count() > 0)
            {
                initDiagramDisplays();
            }

            FixColorScaleAndCamera = defaultFixColorScaleAndCamera;
            FixEvolution1DDisplacement = defaultFixEvolution1DDisplacement;
            FixVectorMaxLength = defaultFixVectorMaxLength;
            FixTensorMaxLength = defaultFixTensorMaxLength;

            EnableCompression = defaultEnableCompression;
            QualityValue = defaultQualityValue;
            FpsValue = defaultFpsValue;

            AnimationProgressVisibility = Visibility.Collapsed;

            KeepAspectRatio = defaultKeepAspectRatio;
            AvailableFrameResolutions = new ObservableCollection<FrameResolution>();
            // The instance edits copies, so closing the dialog without saving leaves the defaults
            // untouched. The selection is matched by title because the copies differ from the
            // originals by reference.
            foreach (FrameResolution resolution in defaultFrameResolutions)
            {
                AvailableFrameResolutions.Add(new FrameResolution(resolution));
            }
            // The previous selection is null here, so the setter skips rescaling the diagrams.
            SelectedFrameResolution = AvailableFrameResolutions.FirstOrDefault(r => r.Title == defaultSelectedFrameResolution.Title);

            AvailableDiagramDisplays = new ObservableCollection<DiagramDisplay>();
            if (defaultDiagramDisplays != null)
            {
                foreach (DiagramDisplay display in defaultDiagramDisplays)
                {
                    AvailableDiagramDisplays.Add(new DiagramDisplay(display, this));
                }
                // The selection is matched by Id, since the displays are fresh copies.
                SelectedDiagramDisplay = AvailableDiagramDisplays.FirstOrDefault(i => i.Id == defaultSelectedDiagramDisplay.Id);
            }

            UpdateFlowDirectionsIsEnabled();

            Project prj = WindowManager.CurrentInstance.CurrentProject;
            if (prj != null)
            {
                // The default output path is the project file name with an .avi extension, in the
                // project directory; for example Beam.prj becomes Beam.avi.
                OutputFilename = Path.Combine(prj.ProjectDirectory, Path.ChangeExtension(prj.ProjectFilename, ".avi"));
            }

            // Automatic previews are enabled only if the first step that has a result file has one
            // under the size threshold; when no step has a result file they stay off.
            var stepWithResultFile = stepsToAnimate.FirstOrDefault(s => s.HasResultFile);
            CanUpdatePreviewAutomatically = stepWithResultFile != null ? keepFileInMemory(stepWithResultFile.ResultFile) : false;

            OnPropertyChanged("WindowHeight");
        }

        #region Binding Properties
        //=================================
        //      Binding Properties
        //=================================
        public AnalysisStep InitialActiveStep 
        {
            get
            {
                return initialActiveStep;
            }
        }

        #region Commands

        public ICommand StartCancelAnimationCommand { get { return startCancelAnimationCommand; } }
        public ICommand BrowseForOutputFileCommand { get { return browseForOutputFileCommand; } }
        public ICommand ShowVideoCommand { get { return showVideoCommand; } }
        public ICommand ShowFirstFrameCommand { get { return showFirstFrameCommand; } }
        public ICommand ShowActiveFrameCommand { get { return showActiveFrameCommand; } }
        public ICommand ShowLastFrameCommand { get { return showLastFrameCommand; } }
        public ICommand TestingCommand { get { return testingCommand; } }
        public ICommand SceneTranslateLeftCommand { get { return sceneTranslateLeftCommand; } }
        public ICommand SceneTranslateRightCommand { get { return sceneTranslateRightCommand; } }
        public ICommand SceneTranslateDownCommand { get { return sceneTranslateDownCommand; } }
        public ICommand SceneTranslateUpCommand { get { return sceneTranslateUpCommand; } }

        #endregion Commands

        #region Show Frame Properties

        /// <summary>
        /// Adds the first step's number, for example "Show first frame (Step 3)".
        /// </summary>
        public string ShowFirstFrameTitle
        {
            get
            {
                string title = "Show first frame";
                if (stepsToAnimate.Count() > 0)
                {
                    title += " (Step " + stepsToAnimate.First().Number + ")";
                }
                return title;
            }
        }

        public string ShowActiveFrameTitle
        {
            get
            {
                string title = "Show active frame";
                // The step number is added only when the active step is one of the animated steps.
                if (stepsToAnimate.FirstOrDefault(step => initialActiveStep != null && step == initialActiveStep) != null)
                {
                    title += " (Step " + initialActiveStep.Number + ")";
                }
                return title;
            }
        }

        public string ShowLastFrameTitle
        {
            get
            {
                string title = "Show last frame";
                if (stepsToAnimate.Count() > 0)
                {
                    title += " (Step " + stepsToAnimate.Last().Number + ")";
                }
                return title;
            }
        }

        /// <summary>
        /// Bold marks which preview button produced the frame now shown; UpdateFramePreview reruns
        /// that one.
        /// </summary>
        public FontWeight ShowFirstFrameFontWeight
        {
            get
            {
                return shownFirstFrame ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public FontWeight ShowActiveFrameFontWeight
        {
            get
            {
                return shownActiveFrame ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public FontWeight ShowLastFrameFontWeight
        {
            get
            {
                return shownLastFrame ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public bool ShownFirstFrame
        {
            get
            {
                return shownFirstFrame;
            }
            set
            {
                // Raises the derived font weight together with the flag, so the button style
                // follows the selection.
                if (shownFirstFrame != value)
                {
                    shownFirstFrame = value;
                    OnPropertyChanged("ShowFirstFrameFontWeight");
                    OnPropertyChanged("ShownFirstFrame");
                }
            }
        }

        public bool ShownActiveFrame
        {
            get
            {
                return shownActiveFrame;
            }
            set
            {
                if (shownActiveFrame != value)
                {
                    shownActiveFrame = value;
                    OnPropertyChanged("ShowActiveFrameFontWeight");
                    OnPropertyChanged("ShownActiveFrame");
                }
            }
        }

        public bool ShownLastFrame
        {
            get
            {
                return shownLastFrame;
            }
            set
            {
                if (shownLastFrame != value)
                {
                    shownLastFrame = value;
                    OnPropertyChanged("ShowLastFrameFontWeight");
                    OnPropertyChanged("ShownLastFrame");
                }
            }
        }
        #endregion Show Frame Properties

        #region Output Properties
        //Output Properties
        public bool KeepAspectRatio
        {
            get
            {
                return keepAspectRatio;
            }
            set
            {
                if (keepAspectRatio != value)
                {
                    keepAspectRatio = value;
                    OnPropertyChanged("KeepAspectRatio");
                }
            }
        }

        public bool EnableCompression
        {
            get
            {
                return enableCompression;
            }
            set
            {
                if (enableCompression != value)
                {
                    enableCompression = value;
                    OnPropertyChanged("EnableCompression");
                }
            }
        }

        public int QualityValue
        {
            get
            {
                return qualityValue;
            }
            set
            {
                if (qualityValue != value)
                {
                    qualityValue = value;
                    OnPropertyChanged("QualityValue");
                }
            }
        }

        /// <summary>
        /// The value is compared before rounding and stored to one decimal, so 12.34 is stored as
        /// 12.3; computeVideoLength then updates the displayed duration.
        /// </summary>
        public double FpsValue
        {
            get
            {
                return fpsValue;
            }
            set
            {
                if (fpsValue != value)
                {
                    fpsValue = Math.Round(value, 1);
                    computeVideoLength();
                    OnPropertyChanged("FpsValue");
                }
            }
        }

        public int ProgressValue
        {
            get
            {
                return progressValue;
            }
            set
            {
                if (progressValue != value)
                {
                    progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        public string VideoLength
        {
            get
            {
                return videoLength;
            }
            set
            {
                if (videoLength != value)
                {
                    videoLength = value;
                    OnPropertyChanged("VideoLength");
                }
            }
        }

        /// <summary>
        /// Any manual width moves the selection to the first entry, the user-defined one, and
        /// writes the size there, leaving named presets unchanged. With KeepAspectRatio, 800 x 600
        /// set to width 1000 gives a factor of 1.25 and a height of 750; without it the result is
        /// 1000 x 600. Zero and negative values are ignored.
        /// </summary>
        public int VideoWidth
        {
            get
            {
                return selectedFrameResolution.Width;
            }
            set
            {
                if (selectedFrameResolution.Width != value && value > 0)
                {
                    var prevWidth = selectedFrameResolution.Width;
                    var prevHeight = selectedFrameResolution.Height;
                    var factor = value / (double)prevWidth;
                    // The field is assigned directly, bypassing the SelectedFrameResolution
                    // setter, so diagram rescaling and the preview are done here against the size
                    // before the change.
                    selectedFrameResolution = AvailableFrameResolutions.First();
                    selectedFrameResolution.Width = value;
                    // The cast truncates: 800 x 601 set to width 1001 gives 601 x 1.25125 =
                    // 752.00125, stored as 752.
                    selectedFrameResolution.Height = KeepAspectRatio ? (int)(factor * prevHeight) : prevHeight;

                    if (AvailableDiagrams != null && AvailableDiagrams.Count() > 0)
                    {
                        recalculateDiagramResolutions(prevWidth, prevHeight);
                    }

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("VideoHeight");
                    OnPropertyChanged("VideoWidth");
                    OnPropertyChanged("SelectedFrameResolution");
                }
            }
        }

        /// <summary>
        /// Mirrors VideoWidth with the roles swapped: 800 x 600 set to height 300 gives a factor of
        /// 0.5 and a width of 400 when the aspect ratio is kept.
        /// </summary>
        public int VideoHeight
        {
            get
            {
                return selectedFrameResolution.Height;
            }
            set
            {
                if (selectedFrameResolution.Height != value && value > 0)
                {
                    var prevHeight = selectedFrameResolution.Height;
                    var prevWidth = selectedFrameResolution.Width;
                    var factor = value / (double)prevHeight;
                    selectedFrameResolution = AvailableFrameResolutions.First();
                    selectedFrameResolution.Height = value;
                    selectedFrameResolution.Width = KeepAspectRatio ? (int)(factor * prevWidth) : prevWidth;

                    if (AvailableDiagrams != null && AvailableDiagrams.Count() > 0)
                    {
                        recalculateDiagramResolutions(prevWidth, prevHeight);
                    }

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("VideoWidth");
                    OnPropertyChanged("VideoHeight");
                    OnPropertyChanged("SelectedFrameResolution");
                }
            }
        }

        public string OutputFilename
        {
            get
            {
                return outputFilename;
            }
            set
            {
                if (outputFilename != value)
                {
                    outputFilename = value;
                    OnPropertyChanged("OutputFilename");
                }
            }
        }

        public Bitmap FrameBitmap
        {
            get
            {
                return frameBitmap;
            }
            set
            {
                if (frameBitmap != value)
                {
                    frameBitmap = value;
                    OnPropertyChanged("FrameBitmap");
                }
            }
        }

        /// <summary>
        /// Also switches the caption of the shared start/cancel button. showFrameCanExecute,
        /// showVideoCanExecute and OKCanExecute read this flag.
        /// </summary>
        public bool WorkInProgress
        {
            get
            {
                return workInProgress;
            }
            set
            {
                if (workInProgress != value)
                {
                    workInProgress = value;
                    
                    if (workInProgress)
                    {
                        startCancelAnimationCommand.Title = CancelAnimationString;
                    }
                    else
                    {
                        startCancelAnimationCommand.Title = CreateAnimationString;
                    }

                    OnPropertyChanged("WorkInProgress");
                }
            }
        }

        public Visibility AnimationProgressVisibility
        {
            get
            {
                return animationProgressVisibility;
            }
            set
            {
                if (animationProgressVisibility != value)
                {
                    animationProgressVisibility = value;
                    OnPropertyChanged("AnimationProgressVisibility");
                }
            }
        }
        #endregion Output Properties

        #region Properties Affecting All Steps

        /// <summary>
        /// Three-state summary of the four fix flags: true when all are on, false when none are,
        /// null when they are mixed. Setting null changes no flag but still renders a preview.
        /// Setting true or false updates all four inside the batch flag, so one preview follows
        /// instead of up to four.
        /// </summary>
        public bool? FixesInActiveStep
        {
            get
            {
                bool? fixesInActiveStep = null;

                if (FixColorScaleAndCamera && FixEvolution1DDisplacement
                    && FixVectorMaxLength && FixTensorMaxLength)
                    fixesInActiveStep = true;

                if (!FixColorScaleAndCamera && !FixEvolution1DDisplacement
                    && !FixVectorMaxLength && !FixTensorMaxLength)
                    fixesInActiveStep = false;

                return fixesInActiveStep;
            }
            set
            {
                isBatchOfFixesInActiveStep = true;

                if (value == true)
                {
                    FixColorScaleAndCamera = true;
                    FixEvolution1DDisplacement = true;
                    FixVectorMaxLength = true;
                    FixTensorMaxLength = true;
                }
                else if (value == false)
                {
                    FixColorScaleAndCamera = false;
                    FixEvolution1DDisplacement = false;
                    FixVectorMaxLength = false;
                    FixTensorMaxLength = false;
                }

                isBatchOfFixesInActiveStep = false;

                if (!initializing && CanUpdatePreviewAutomatically)
                {
                    UpdateFramePreview();
                }

                OnPropertyChanged("FixesInActiveStep");
            }
        }

        /// <summary>
        /// Stored in this instance, whereas the other three fix flags are stored on the shared
        /// post-processing object and so take effect in the scene at once.
        /// </summary>
        public bool FixColorScaleAndCamera
        {
            get
            {
                return fixColorScaleAndCamera;
            }
            set
            {
                if (fixColorScaleAndCamera != value)
                {
                    fixColorScaleAndCamera = value;

                    if (!initializing && CanUpdatePreviewAutomatically && !isBatchOfFixesInActiveStep)
                    {
                        UpdateFramePreview();
                    }
                    OnPropertyChanged("FixColorScaleAndCamera");
                    OnPropertyChanged("FixesInActiveStep");
                }
            }
        }

        public bool FixEvolution1DDisplacement
        {
            get
            {
                return postProcess.Evolution1DIsFixedDisplacement; 
            }
            set
            {
                if (postProcess.Evolution1DIsFixedDisplacement != value)
                {
                    postProcess.Evolution1DIsFixedDisplacement = value;

                    if (!initializing && CanUpdatePreviewAutomatically && !isBatchOfFixesInActiveStep)
                    {
                        UpdateFramePreview();
                    }
                    OnPropertyChanged("FixEvolution1DDisplacement");
                    OnPropertyChanged("FixesInActiveStep");
                }
            }
        }

        public bool FixVectorMaxLength
        {
            get
            {
                return postProcess.VectorIsFixedMaxLength;
            }
            set
            {
                if (postProcess.VectorIsFixedMaxLength != value)
                {
                    postProcess.VectorIsFixedMaxLength = value;

                    if (!initializing && CanUpdatePreviewAutomatically && !isBatchOfFixesInActiveStep)
                    {
                        UpdateFramePreview();
                    }
                    OnPropertyChanged("FixVectorMaxLength");
                    OnPropertyChanged("FixesInActiveStep");
                }
            }
        }

        public bool FixTensorMaxLength
        {
            get
            {
                return postProcess.TensorIsFixedMaxLength;
            }
            set
            {
                if (postProcess.TensorIsFixedMaxLength != value)
                {
                    postProcess.TensorIsFixedMaxLength = value;

                    if (!initializing && CanUpdatePreviewAutomatically && !isBatchOfFixesInActiveStep)
                    {
                        UpdateFramePreview();
                    }
                    OnPropertyChanged("FixTensorMaxLength");
                    OnPropertyChanged("FixesInActiveStep");
                }
            }
        }

        #endregion Properties Affecting All Steps

        #region Diagram Properties
        //Diagram Properties
        public DiagramDisplay SelectedDiagramDisplay
        {
            get
            {
                return selectedDiagramDisplay;
            }
            set
            {
                if (selectedDiagramDisplay != value)
                {
                    selectedDiagramDisplay = value;
                    OnPropertyChanged("SelectedDiagramDisplay");
                }
            }
        }

        public ObservableCollection<DiagramDisplay> AvailableDiagramDisplays
        {
            get
            {
                return availableDiagramDisplays;
            }
            set
            {
                if (availableDiagramDisplays != value)
                {
                    availableDiagramDisplays = value;
                    OnPropertyChanged("AvailableDiagramDisplays");
                }
            }
        }

        /// <summary>
        /// Rescales the diagram displays from the previous resolution to the new one. Example:
        /// choosing 1600 x 900 after 800 x 600 doubles each display's width and multiplies its
        /// height by 1.5.
        /// </summary>
        public FrameResolution SelectedFrameResolution
        {
            get
            {
                return selectedFrameResolution;
            }
            set
            {
                if (selectedFrameResolution != value)
                {
                    var prevResolution = selectedFrameResolution;
                    selectedFrameResolution = value;

                    if (prevResolution != null && AvailableDiagrams != null && AvailableDiagrams.Count() > 0)
                    {
                        recalculateDiagramResolutions(prevResolution.Width, prevResolution.Height);
                    }

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("VideoWidth");
                    OnPropertyChanged("VideoHeight");
                    OnPropertyChanged("SelectedFrameResolution");
                }
            }
        }

        public ObservableCollection<FrameResolution> AvailableFrameResolutions
        {
            get
            {
                return availableFrameResolutions;
            }
            set
            {
                if (availableFrameResolutions != value)
                {
                    availableFrameResolutions = value;
                    OnPropertyChanged("AvailableFrameResolutions");
                }
            }
        }

        public string FlowDirectionTooltip
        {
            get
            {
                return "Placement of diagrams with same location";
            }
        }
        #endregion Diagram Properties

        #region Memory Properties

        /// <summary>
        /// Writes straight to the first animated step, so the flag changes the step itself;
        /// RestoreState puts back the value SaveState captured.
        /// </summary>
        public bool KeepInMemoryFirstStep
        {
            get
            {
                return stepsToAnimate.First().KeepModelInMemory;
            }
            set
            {
                if (stepsToAnimate.First().KeepModelInMemory != value)
                {
                    stepsToAnimate.First().KeepModelInMemory = value;
                    OnPropertyChanged("KeepInMemoryFirstStep");
                }
            }
        }

        /// <summary>
        /// Returns false, and ignores writes, when no step was active.
        /// </summary>
        public bool KeepInMemoryActiveStep
        {
            get
            {
                if (initialActiveStep == null) return false;
                return initialActiveStep.KeepModelInMemory;
            }
            set
            {
                if (initialActiveStep != null && initialActiveStep.KeepModelInMemory != value)
                {
                    initialActiveStep.KeepModelInMemory = value;
                    OnPropertyChanged("KeepInMemoryActiveStep");
                }
            }
        }

        public bool KeepInMemoryLastStep
        {
            get
            {
                return stepsToAnimate.Last().KeepModelInMemory;
            }
            set
            {
                if (stepsToAnimate.Last().KeepModelInMemory != value)
                {
                    stepsToAnimate.Last().KeepModelInMemory = value;
                    OnPropertyChanged("KeepInMemoryLastStep");
                }
            }
        }

        /// <summary>
        /// Visible only when the active step lies inside the animated range and is not its last
        /// step, which the last-frame button already covers.
        /// </summary>
        public Visibility ShowActiveFrameButtonVisibility
        {
            get
            {
                if (initialActiveStep != null && stepsToAnimate.Contains(initialActiveStep) && stepsToAnimate.Last() != initialActiveStep)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        #endregion Memory Properties

        /// <summary>
        /// Each translate command changes this by 3. With automatic previews on, the preview
        /// applies the offset through setupCamera, which resets it to 0, so offsets do not build up
        /// in this property.
        /// </summary>
        public double TranslateXInProcents
        {
            get
            {
                return translateXInProcents;
            }
            set
            {
                if (translateXInProcents != value)
                {
                    translateXInProcents = value;
                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }
                    OnPropertyChanged("TranslateXInProcents");
                }
            }
        }

        public double TranslateYInProcents
        {
            get
            {
                return translateYInProcents;
            }
            set
            {
                if (translateYInProcents != value)
                {
                    translateYInProcents = value;
                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }
                    OnPropertyChanged("TranslateYInProcents");
                }
            }
        }

        /// <summary>
        /// Does not render directly. It restarts the debounce timer, so dragging a slider produces
        /// one preview after the value settles.
        /// </summary>
        public double ScaleValue
        {
            get
            {
                return scaleValue;
            }
            set
            {
                if (scaleValue != value)
                {
                    scaleValue = value;
                    delayTimer.Stop();
                    delayTimer.Start();
                    OnPropertyChanged("ScaleValue");
                }
            }
        }

        /// <summary>
        /// Turning automatic previews on rerenders the selected preview frame at once; with no
        /// preview selected, nothing is rendered.
        /// </summary>
        public bool CanUpdatePreviewAutomatically
        {
            get
            {
                return canUpdatePreviewAutomatically;
            }
            set
            {
                if (canUpdatePreviewAutomatically != value)
                {
                    canUpdatePreviewAutomatically = value;

                    if (!initializing && canUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("CanUpdatePreviewAutomatically");
                }
            }
        }

        public IEnumerable<Diagram> AvailableDiagrams { get; private set; }

        public int[] AvailableFontSizes { get; private set; }

        /// <summary>
        /// Font size, quadratics size and both line widths write to the shared post-processing
        /// object; RestoreState sets them back to the values SaveState captured.
        /// </summary>
        public int FontSize
        {
            get
            {
                return postProcess.FontSize;
            }
            set
            {
                if (postProcess.FontSize != value)
                {
                    postProcess.FontSize = value;

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("FontSize");
                }
            }
        }

        public int[] AvailableQuadraticsSizes { get; private set; }

        public int QuadraticsSize
        {
            get
            {
                return postProcess.QuadraticsSize;
            }
            set
            {
                if (postProcess.QuadraticsSize != value)
                {
                    postProcess.QuadraticsSize = value;

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("QuadraticsSize");
                }
            }
        }

        public float[] AvailableLineWidthValues { get; private set; }

        public float LineWidth
        {
            get
            {
                return postProcess.LineWidth;
            }
            set
            {
                if (postProcess.LineWidth != value)
                {
                    postProcess.LineWidth = value;

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("LineWidth");
                }
            }
        }

        public float LineWidth1DElements
        {
            get
            {
                return postProcess.LineWidth1DElements;
            }
            set
            {
                if (postProcess.LineWidth1DElements != value)
                {
                    postProcess.LineWidth1DElements = value;

                    if (!initializing && CanUpdatePreviewAutomatically)
                    {
                        UpdateFramePreview();
                    }

                    OnPropertyChanged("LineWidth1DElements");
                }
            }
        }

        /// <summary>
        /// Collapsed when no diagram window currently shows a diagram; AvailableDiagrams is
        /// evaluated again on each read.
        /// </summary>
        public Visibility DiagramDisplaysVisibility
        {
            get
            {
                if (AvailableDiagrams == null || AvailableDiagrams.Count() <= 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        #endregion Binding Properties


        /// <summary>
        /// Rebuilds the static list on every construction. With no stored size, the user-defined
        /// entry is 800 wide with the scene control's aspect ratio: a 1000 x 600 control gives a
        /// factor of 0.6 and a size of 800 x 480. The default selection is reset to that entry, and
        /// only the first construction can change it afterwards, through DeserializeFrom.
        /// </summary>
        private void initFrameResolutions()
        {
            defaultFrameResolutions = new List<FrameResolution>();
            if (!defaultVideoHeight.HasValue || !defaultVideoWidth.HasValue)
            {
                var factor = (double)sceneControlToGrab.Height / sceneControlToGrab.Width;
                defaultVideoWidth = 800;
                defaultVideoHeight = (int)(factor * defaultVideoWidth);
            }
            defaultFrameResolutions.Add(new FrameResolution("[User-defined]", defaultVideoWidth.Value, defaultVideoHeight.Value));
            // Uses the scene control's current pixel size.
            defaultFrameResolutions.Add(new FrameResolution("[Original resolution]", sceneControlToGrab.Width, sceneControlToGrab.Height));
            defaultFrameResolutions.Add(new FrameResolution("640 x 480", 640, 480));
            defaultFrameResolutions.Add(new FrameResolution("800 x 600", 800, 600));
            defaultFrameResolutions.Add(new FrameResolution("1024 x 768", 1024, 768));
            defaultFrameResolutions.Add(new FrameResolution("1280 x 720", 1280, 720));
            defaultFrameResolutions.Add(new FrameResolution("1600 x 900", 1600, 900));
            defaultFrameResolutions.Add(new FrameResolution("1920 x 1080", 1920, 1080));
            defaultSelectedFrameResolution = defaultFrameResolutions[0];
        }

        /// <summary>
        /// Creates the slot templates only once. Each starts at the selected frame size and shows
        /// the first available diagram.
        /// </summary>
        private void initDiagramDisplays()
        {
            if (defaultDiagramDisplays == null)
            {
                defaultDiagramDisplays = new List<DiagramDisplay>();
                for (int i = 0; i < MaxShownDiagrams; i++)
                {
                    defaultDiagramDisplays.Add(new DiagramDisplay(i + 1, this, defaultSelectedFrameResolution.Width, defaultSelectedFrameResolution.Height, AvailableDiagrams.FirstOrDefault()));
                }
                defaultSelectedDiagramDisplay = defaultDiagramDisplays.First();
            }
        }

        /// <summary>
        /// Scales each display by the ratio of the current frame size to the previous one,
        /// truncating to integers: going from 800 to 1000 wide turns a 250-wide display into 312.
        /// Preview updates are suspended around both assignments, so the display does not rerender
        /// between them.
        /// </summary>
        private void recalculateDiagramResolutions(int prevFrameWidth, int prevFrameHeight)
        {
            var factorWidth = VideoWidth / (double)prevFrameWidth;
            var factorHeight = VideoHeight / (double)prevFrameHeight;
            foreach (DiagramDisplay display in AvailableDiagramDisplays)
            {
                display.BeginDontUpdatePreview();
                display.Width = (int)(display.Width * factorWidth);
                display.Height = (int)(display.Height * factorHeight);
                display.EndDontUpdatePreview();
            }
        }

        /// <summary>
        /// Copies the current settings into the static defaults; it runs before each render and on
        /// OK. Diagram displays and resolutions are stored as fresh copies, with their selections
        /// mapped by index, so later edits in this dialog do not alter the defaults. VideoWidth and
        /// VideoHeight become the stored user-defined size for the next instance.
        /// </summary>
        private void saveStaticProperties()
        {
            defaultEnableCompression = EnableCompression;
            defaultQualityValue = QualityValue;
            defaultVideoWidth = VideoWidth;
            defaultVideoHeight = VideoHeight;
            defaultFpsValue = FpsValue;
            defaultFixColorScaleAndCamera = FixColorScaleAndCamera;
            defaultFixEvolution1DDisplacement = FixEvolution1DDisplacement;
            defaultFixVectorMaxLength = FixVectorMaxLength;
            defaultFixTensorMaxLength = FixTensorMaxLength;
            defaultKeepAspectRatio = KeepAspectRatio;

            if (defaultDiagramDisplays != null)
            {
                defaultDiagramDisplays.Clear();
                foreach (DiagramDisplay display in AvailableDiagramDisplays)
                {
                    defaultDiagramDisplays.Add(new DiagramDisplay(display, this));
                }
                var index = AvailableDiagramDisplays.IndexOf(SelectedDiagramDisplay);
                defaultSelectedDiagramDisplay = defaultDiagramDisplays[index];
            }

            defaultFrameResolutions.Clear();
            foreach (FrameResolution resolution in AvailableFrameResolutions)
            {
                defaultFrameResolutions.Add(new FrameResolution(resolution));
            }
            var resolIndex = AvailableFrameResolutions.IndexOf(SelectedFrameResolution);
            defaultSelectedFrameResolution = defaultFrameResolutions[resolIndex];
        }

        //Set camera position
        private void setupCamera()
        {
            // Converts the percentage offsets into pixels of the scene control: 3 percent of a
            // 1000-pixel width scrolls by 30 pixels. Y is negated, so the up command, which raises
            // the percentage, scrolls toward negative screen Y. The fields are then reset without
            // going through the setters, which would trigger another preview.
            if (sceneControlToGrab.Scene.PostProcessObject != null)
            {
                var translateX = sceneControlToGrab.Width * TranslateXInProcents / 100.0;
                var translateY = sceneControlToGrab.Height * TranslateYInProcents / 100.0;
                sceneControlToGrab.Scene.PostProcessObject.ScrollView((int)translateX, (int)-translateY, sceneControlToGrab.Width, sceneControlToGrab.Height);
                sceneControlToGrab.Scene.InvokeRedraw(false, false);
                this.translateXInProcents = 0.0;
                this.translateYInProcents = 0.0;
                OnPropertyChanged("TranslateXInProcents");
                OnPropertyChanged("TranslateYInProcents");

                // Zooms by selecting a centred rectangle whose sides shrink by the percentage.
                // Example: a 1000 x 800 control at 20 gives an 800 x 640 area from (100, 80) to
                // (900, 720).
                if (scaleValue != 0.0)
                {
                    double zoom = scaleValue / 100.0;
                    double width = sceneControlToGrab.Width * (1.0 - zoom);
                    double height = sceneControlToGrab.Height * (1.0 - zoom);
                    System.Drawing.Point centerPoint = new System.Drawing.Point((int)(sceneControlToGrab.Width * 0.5), (int)(sceneControlToGrab.Height * 0.5));
                    int fromX = centerPoint.X - (int)(width * 0.5);
                    int fromY = centerPoint.Y - (int)(height * 0.5);
                    int toX = centerPoint.X + (int)(width * 0.5);
                    int toY = centerPoint.Y + (int)(height * 0.5);

                    sceneControlToGrab.Scene.PostProcessObject.SelectArea(SelectionMode.ZoomView, false, fromX, fromY, toX, toY);
                    sceneControlToGrab.Scene.PostProcessObject.UpdateCutPlanesFontSizeNeeded = true;

                    scaleValue = 0.0;
                    OnPropertyChanged("ScaleValue");
                }
            }
        }

        /// <summary>
        /// Prepares the scene and diagrams on the UI thread, then starts a BackgroundWorker that
        /// walks the steps, renders each on the UI dispatcher and, unless onlyPreview is set,
        /// appends the frame to the AVI file. The colour scales and view-centre fixing are saved
        /// here, and the completion handler restores them.
        /// </summary>
        private void createAnimationFromSteps(AnalysisStep[] steps, bool onlyPreview)
        {
            if (sceneControlToGrab == null)
            {
                WindowManager.ReportMessage("There is no active structure window." + Environment.NewLine + "Please open some window with structure before creating animation.", "Can not create animation", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                return;
            }

            //Set the same projection
            setupCamera();

            // Deactivates the step left shown by an earlier run before new steps are loaded.
            if (lastAnimatedStep != null)
            {
                lastAnimatedStep.Deactivate(false);
                lastAnimatedStep = null;
            }

            //Prepare diagram
            var shownDiagramDisplays = AvailableDiagramDisplays.Where(display => display.IsEnabled && display.DiagramWindow != null);
            // The operands group as (at least one display shown and one of them Growing or
            // MovingPoint) or (post-processing exists and any fix is on). In either case the
            // initial step is loaded and activated before diagrams are prepared and fixes are
            // computed. shownDiagramDisplays is a deferred query, evaluated again on each
            // enumeration, including on the worker thread.
            if (shownDiagramDisplays.Count() > 0 &&
                (shownDiagramDisplays.FirstOrDefault(d => d.DisplayType == DiagramDisplayType.Growing || d.DisplayType == DiagramDisplayType.MovingPoint) != null) ||
                (postProcess != null && (FixColorScaleAndCamera || FixEvolution1DDisplacement || FixVectorMaxLength || FixTensorMaxLength)))
            {
                // Load and activate initial active step
                ActivateInitialStep();
            }

            //Prepare all shown diagrams to render
            foreach (DiagramDisplay display in shownDiagramDisplays)
            {
                // MovingPoint displays record screenshots for the steps up to the active step now;
                // the per-step delegate later reuses them instead of rendering again.
                display.PrepareToRender();
                if (display.DisplayType == DiagramDisplayType.MovingPoint)
                {
                    display.TakeScreenShotsUpToActiveStep(steps);
                }
            }

            ColorScaleSettings savedScalarColorScale = null;
            ColorScaleSettings savedVectorColorScale = null;
            ColorScaleSettings savedTensorColorScale = null;
            var savedFixViewCenterCoords = false;
            var postProcessObject = sceneControlToGrab.Scene.PostProcessObject;
            if (postProcessObject != null)
            {
                // The originals are captured so the completion handler can restore them, whatever
                // the run changed.
                savedFixViewCenterCoords = postProcessObject.FixViewCenterCoords;

                savedScalarColorScale = postProcessObject.GetColorScaleSettings(ResultType.Scalar);
                savedVectorColorScale = postProcessObject.GetColorScaleSettings(ResultType.Vector);
                savedTensorColorScale = postProcessObject.GetColorScaleSettings(ResultType.Tensor);

                if (FixColorScaleAndCamera)
                {
                    //Turn off all colour scales and compute limits from all steps
                    //Only for displayed types

                    if (postProcessObject.AreDisplayedScalars)
                    {
                        //Scalar colour scale
                        var scalarColorScale = new ColorScaleSettings(savedScalarColorScale);
                        // The scalar scale is switched only when scalars are displayed, while the
                        // vector and tensor scales are always switched. Each works on a copy, so
                        // the saved original stays intact for the restore.
                        scalarColorScale.ColorScaleType = ColorScaleTypes.AllSteps;
                        scalarColorScale.CheckAllValues(true);
                        postProcessObject.SetColorScaleSettings(scalarColorScale);
                    }

                    //Vector colour scale
                    var vectorColorScale = new ColorScaleSettings(savedVectorColorScale);
                    vectorColorScale.ColorScaleType = ColorScaleTypes.AllSteps;
                    vectorColorScale.CheckAllValues(true);
                    postProcessObject.SetColorScaleSettings(vectorColorScale);

                    //Tensor colour scale
                    var tensorColorScale = new ColorScaleSettings(savedTensorColorScale);
                    tensorColorScale.ColorScaleType = ColorScaleTypes.AllSteps;
                    tensorColorScale.CheckAllValues(true);
                    postProcessObject.SetColorScaleSettings(tensorColorScale);

                    // View-centre fixing is turned on together with the all-steps colour scales
                    // and reverted on completion.
                    postProcessObject.FixViewCenterCoords = true;
                }

                postProcessObject.UpdatePlaneAnnotations();
                postProcessObject.UpdateCutPlane1DEvolutions();
                postProcessObject.Update1DEvolutionDisplacementsAbovePlanes();

                if (FixEvolution1DDisplacement)
                    postProcessObject.FixEvolution1DDisplacements();

                if (FixVectorMaxLength)
                    postProcessObject.FixVectorMaxLength();

                if (FixTensorMaxLength)
                    postProcessObject.FixTensorMaxLength();

                // One redraw runs after all the fixes instead of one per fix.
                if (FixColorScaleAndCamera || FixEvolution1DDisplacement
                    || FixVectorMaxLength || FixTensorMaxLength)
                    sceneControlToGrab.Scene.InvokeRedraw(true);
            }

            // The initial step is deactivated before the loop, so each animated step can become
            // active in turn.
            initialActiveStep?.Deactivate(false);

            // Copied before the worker starts, so edits to these two values during a run do not
            // reach it.
            string filename = OutputFilename;
            bool compress = EnableCompression;

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            ProgressValue = 0;
            WorkInProgress = true;

            // Runs on a thread-pool thread. For a real render, any existing output file is deleted
            // first; startCancelAnimationExecute has already asked before overwriting it.
            backgroundWorker.DoWork += new DoWorkEventHandler(delegate(object s, DoWorkEventArgs e)
            {
                AviWriter writer = null;
                IAviVideoStream stream = null;

                if (!onlyPreview)
                {
                    //Clear file
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }

                    // The frame rate comes from FpsValue, so 10.0 becomes 10 frames per second;
                    // EmitIndex1 also writes the idx1 index that older players read.
                    writer = new AviWriter(filename)
                    {
                        FramesPerSecond = (decimal)FpsValue,
                        EmitIndex1 = true
                    };
                }

                // 1-based position among the frames actually produced; it advances only when a
                // bitmap was returned.
                int step_ind = 1;
                foreach (var step in steps)
                {
                    lastAnimatedStep = step;
                    // Cancellation is checked before loading, after loading and after rendering,
                    // so a request takes effect at the next of these points; a frame already being
                    // rendered still finishes.
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }


                    // Two progress points per frame. With 4 steps, frame 1 reports 12 (12.5
                    // truncated) with its bitmap and then 25; frame 4 reports 87 and then 100.
                    int progressBeforeStep = (int)((step_ind - 0.5f) / steps.Length * 100);
                    int progressAfterStep = (int)((step_ind + 0.0f) / steps.Length * 100);

                    //loads the next step and loads its model into the scene control
                    step.LoadModel();

                    // The model above is loaded on the worker thread; only activation and
                    // screenshots are passed to the UI thread below.
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // Runs on the UI thread through dispatcher.Invoke. It activates the step's
                    // model cache, refreshes plane annotations and 1D evolutions, redraws,
                    // refreshes the diagram images, captures the structure at the width left by
                    // outside diagrams and combines everything into one frame.
                    Func<AnalysisStep, Bitmap> stepActivationDelegate = (stepToActivate) =>
                    {
                        if (stepToActivate.FEModelCache != null)
                        {
                            stepToActivate.FEModelCache.SetAsActive(stepToActivate.KeepModelInMemory);
                        }

                        if (sceneControlToGrab.Scene.PostProcessObject != null)
                        {
                            postProcessObject.UpdatePlaneAnnotations();
                            postProcessObject.UpdateCutPlane1DEvolutions();
                            postProcessObject.Update1DEvolutionDisplacementsAbovePlanes();

                            sceneControlToGrab.Scene.PostProcessObject.ResetVisibleGroups();
                            sceneControlToGrab.Scene.InvokeRedraw(true, true);
                        }

                        //Refresh diagram display
                        var displaysToUpdate = shownDiagramDisplays.Where(display => display.DisplayType == DiagramDisplayType.Growing || display.DisplayType == DiagramDisplayType.MovingPoint || stepToActivate.Number > initialActiveStep.Number);
                        // Growing and MovingPoint displays always refresh; other types refresh
                        // only for steps after the initial active one. Monitors are updated once
                        // whenever any display needs it.
                        if (displaysToUpdate.Count() > 0)
                        {
                            Analysis.Current.UpdateMonitors();
                        }

                        foreach (DiagramDisplay display in displaysToUpdate)
                        {
                            display.DiagramView.ActiveStep = stepToActivate;
                        }

                        //If it's Growing or MovingPoint, display has been already prepared to render
                        foreach (DiagramDisplay display in shownDiagramDisplays)
                        {
                            // A MovingPoint display reuses its recorded screenshot, indexed by
                            // step number, for steps up to the active one. After that step, the
                            // highlighted point moves to this step's index and a new screenshot is
                            // taken. All other types always take a fresh screenshot.
                            if (display.DisplayType == DiagramDisplayType.MovingPoint && stepToActivate.Number <= initialActiveStep.Number)
                            {
                                //Use recorded ScreenShot
                                display.ActiveScreenShot = display.ScreenShots[stepToActivate.Number];
                            }
                            else
                            {
                                //Take ScreenShot 
                                if (stepToActivate.Number > initialActiveStep.Number)
                                {
                                    if (display.DisplayType == DiagramDisplayType.MovingPoint)
                                    {
                                        display.DiagramWindow.Diagram.HighlightedPoint = GetIndexOfHighlightedPoint(stepToActivate, display.Diagram.MonitorType);
                                    }
                                }
                                display.PrepareToRender();
                                display.ActiveScreenShot = display.DiagramView.TakeScreenShot(display.Width, display.Height);
                            }
                        }

                        // Outside-left and outside-right diagrams take width from the scene image,
                        // while the height is always the full frame height.
                        int controlWidth = computeStructureImageWidth(shownDiagramDisplays);
                        int controlHeight = VideoHeight;

                        Bitmap structureImage = null;
                        // A zero or negative width, which happens when outside diagrams fill the
                        // frame, skips the scene screenshot and leaves only the diagrams.
                        if (controlWidth > 0 && controlHeight > 0)
                        {
                            if (sceneControlToGrab.Scene.PostProcessObject != null)
                            {
                                // Colour scales go through SaveAndResetUnavailableColorScales only
                                // for the screenshot and are restored right after, leaving the
                                // scene as it was.
                                sceneControlToGrab.Scene.PostProcessObject.SaveAndResetUnavailableColorScales();
                            }
                            structureImage = sceneControlToGrab.TakeScreenshot(controlWidth, controlHeight);
                            if (sceneControlToGrab.Scene.PostProcessObject != null)
                            {
                                sceneControlToGrab.Scene.PostProcessObject.RestoreUnavailableColorScales();
                            }
                        }

                        Bitmap bitmap = joinStructureWithDiagramImages(structureImage, shownDiagramDisplays);

                        //Remove model from memory
                        if (!step.KeepModelInMemory && step != steps.Last())
                        {
                            // Models of steps not marked to be kept are freed after capture; the
                            // last step stays loaded, so the scene still has a model after the
                            // run.
                            step.RemoveModel();
                        }

                        return bitmap;
                    };

                    //call activation on UI thread, get the resulting image from it, dispose controls to save memory
                    Bitmap bmp = dispatcher.Invoke(stepActivationDelegate, DispatcherPriority.Background, step) as Bitmap;

                    //if we have the bitmap ready for this step, report progress visually (before and after the step)
                    if (bmp != null)
                    {
                        // dispatcher.Invoke above blocks until the UI thread returns the frame.
                        // ReportProgress gets a clone because the worker goes on to use and then
                        // dispose the original.
                        backgroundWorker.ReportProgress(progressBeforeStep, bmp.Clone());

                        if (backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        if (!onlyPreview)
                        {
                            // The stream is created with the first frame, at the size in effect at
                            // that moment; quality 100 is used when compression is off.
                            if (stream == null)
                            {
                                stream = writer.AddMJpegWpfVideoStream(VideoWidth, VideoHeight, (compress) ? QualityValue : 100);
                            }

                            //Convert Bitmap format ARGB - > RGB
                            //Reversing channels (maybe to optimize by another solution)
                            bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            // Builds the raw frame bytes from a BMP encoding of the mirrored
                            // bitmap. Reversing the whole array and then swapping bytes 0 and 3,
                            // and 1 and 2, in each 4-byte group keeps the byte order within each
                            // group but reverses the order of the groups: a b c d e f g h becomes
                            // h g f e d c b a, then e f g h a b c d.
                            byte[] data;
                            using (var wpfBitmapStream = new MemoryStream())
                            {
                                bmp.Save(wpfBitmapStream, System.Drawing.Imaging.ImageFormat.Bmp);
                                data = wpfBitmapStream.ToArray();
                            }
                            data = data.Reverse().ToArray();
                            for (int j = 0; j < data.Length - 2; j += 4)
                            {
                                int k = j, k1 = j + 3;
                                byte temp = data[k], temp1 = data[k1];
                                data[k1] = temp;
                                data[k] = temp1;
                                k = j + 1; k1 = j + 2;
                                temp = data[k]; temp1 = data[k1];
                                data[k1] = temp;
                                data[k] = temp1;
                            }

                            // Every frame is written as a key frame.
                            stream.WriteFrame(true, data, 0, data.Length);
                        }
                        bmp.Dispose();

                        backgroundWorker.ReportProgress(progressAfterStep);


                        step_ind++;
                    }
                }

                if (!onlyPreview)
                {
                    // A cancelled run breaks out of the loop and still reaches Close, so the
                    // frames written so far are finalized into the file.
                    writer.Close();
                }
            });

            #region Callbacks registration

            // Runs on the UI thread. Only the first report of each frame carries a bitmap; the
            // second just moves the progress bar. The wait cursor is removed at the first report,
            // once a frame exists.
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(delegate(object s, ProgressChangedEventArgs e)
            {
                ProgressValue = e.ProgressPercentage;
                Bitmap bmp = e.UserState as Bitmap;
                if (bmp != null)
                {
                    FrameBitmap = bmp;
                    bmp.Dispose();
                }
                if (waitCursor != null)
                {
                    waitCursor.Dispose();
                    waitCursor = null;
                }
            });

            // Runs on the UI thread after success, cancellation or error. It restores the colour
            // scales and view-centre flag saved before the run, returns the diagrams to their
            // state at the initial step in BelongsToTab order, and reports any error message. It
            // then asks WPF to requery commands, so buttons whose CanExecute reads WorkInProgress
            // update without waiting for user input.
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object s, RunWorkerCompletedEventArgs e)
            {
                if (postProcessObject != null)
                {
                    postProcessObject.FixViewCenterCoords = savedFixViewCenterCoords;
                    postProcessObject.SetColorScaleSettings(savedScalarColorScale);
                    postProcessObject.SetColorScaleSettings(savedVectorColorScale);
                    postProcessObject.SetColorScaleSettings(savedTensorColorScale);
                }

                //Revert diagram animation state
                var displaysToRevert = AvailableDiagramDisplays.Where(display => display.IsEnabled && display.DiagramWindow != null).OrderBy(d => d.BelongsToTab);
                foreach (DiagramDisplay display in displaysToRevert)
                {
                    display.RestoreDiagramSettings(initialActiveStep);
                }

                if (waitCursor != null)
                {
                    waitCursor.Dispose();
                    waitCursor = null;
                }

                if (e.Error != null)
                {
                    WindowManager.ReportMessage("Can not create animation." + Environment.NewLine + e.Error.Message, "Error while creating animation", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }

                WorkInProgress = false;

                CommandManager.InvalidateRequerySuggested();
            });
            #endregion

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The duration is the step count divided by the frame rate, rounded to two decimals: 25
        /// steps at 10 fps gives "2.5 seconds", and 10 steps at 10 fps gives "1 second". A single
        /// step is reported as 0 seconds.
        /// </summary>
        private void computeVideoLength()
        {
            if (stepsToAnimate.Length > 1)
            {
                var runTime = Math.Round((stepsToAnimate.Length) / fpsValue, 2);
                VideoLength = runTime.ToString() + ((runTime == 1) ? " second" : " seconds");
            }
            else
            {
                VideoLength = "0 seconds";
            }
        }

        /// <summary>
        /// Width left for the scene image after the outside diagrams. Example: a frame 1280 wide
        /// with two left-outside displays, 200 and 150 wide and both with flow disabled, gives
        /// max(350 + 4, 200 + 4) = 354; with no right-outside display the scene gets 926.
        /// </summary>
        private int computeStructureImageWidth(IEnumerable<DiagramDisplay> diagramDisplays)
        {
            var horizLeftDiagrams = diagramDisplays.Where(display => display.IsEnabled && display.Location == DiagramLocationType.LeftOutside);
            var horizRightDiagrams = diagramDisplays.Where(display => display.IsEnabled && display.Location == DiagramLocationType.RightOutside);

            var horizLeftWidth = computeTotalDiagramsWidth(horizLeftDiagrams);
            var horizRightWidth = computeTotalDiagramsWidth(horizRightDiagrams);

            return VideoWidth - horizLeftWidth - horizRightWidth;
        }

        /// <summary>
        /// Horizontal flow places displays side by side, so their widths add up; vertical flow
        /// stacks them, so only the widest counts. Displays with flow direction disabled belong to
        /// both groups. Each non-empty group adds one margin, the larger group width wins, and an
        /// empty input gives 0.
        /// </summary>
        private int computeTotalDiagramsWidth(IEnumerable<DiagramDisplay> diagramDisplays)
        {
            int horizontalDiagramsWidth = 0;
            var _horizontalFlowDiagrams = diagramDisplays.Where(display => !display.IsEnabledFlowDirection || display.FlowDirection == DiagramFlowDirectionType.Horizontal);
            if (_horizontalFlowDiagrams != null && _horizontalFlowDiagrams.Count() > 0)
            {
                horizontalDiagramsWidth = _horizontalFlowDiagrams.Select(display => display.Width).Sum();
                horizontalDiagramsWidth += diagramMargin;
            }
            
            int verticalDiagramsWidth = 0;
            var _verticalFlowDiagrams = diagramDisplays.Where(display => !display.IsEnabledFlowDirection || display.FlowDirection == DiagramFlowDirectionType.Vertical);
            if (_verticalFlowDiagrams != null && _verticalFlowDiagrams.Count() > 0)
            {
                verticalDiagramsWidth = _verticalFlowDiagrams.Select(display => display.Width).Max();
                verticalDiagramsWidth += diagramMargin;
            }
            return Math.Max(horizontalDiagramsWidth, verticalDiagramsWidth);
        }

        /// <summary>
        /// Height counterpart of computeTotalDiagramsWidth: horizontal flow takes the tallest
        /// display and vertical flow sums the heights, each non-empty group adding one margin.
        /// Example: vertical displays 100 and 120 high give 224.
        /// </summary>
        private int computeTotalDiagramsHeight(IEnumerable<DiagramDisplay> diagramDisplays)
        {
            int horizontalDiagramsHeight = 0;
            var _horizontalFlowDiagrams = diagramDisplays.Where(display => !display.IsEnabledFlowDirection || display.FlowDirection == DiagramFlowDirectionType.Horizontal);
            if (_horizontalFlowDiagrams != null && _horizontalFlowDiagrams.Count() > 0)
            {
                horizontalDiagramsHeight = _horizontalFlowDiagrams.Select(display => display.Height).Max();
                horizontalDiagramsHeight += diagramMargin;
            }

            int verticalDiagramsHeight = 0;
            var _verticalFlowDiagrams = diagramDisplays.Where(display => !display.IsEnabledFlowDirection || display.FlowDirection == DiagramFlowDirectionType.Vertical);
            if (_verticalFlowDiagrams != null && _verticalFlowDiagrams.Count() > 0)
            {
                verticalDiagramsHeight = _verticalFlowDiagrams.Select(display => display.Height).Sum();
                verticalDiagramsHeight += diagramMargin;
            }

            return Math.Max(horizontalDiagramsHeight, verticalDiagramsHeight);
        }

        //Increment offset for FlowDirection Horizontal (DiagramDisplay) - increment horizOffset
        //                                     Vertical (DiagramDisplay) - increment vertOffset
        private void incrementDiagramOffset(DiagramDisplay diagram, DiagramFlowDirectionType flowDirection, ref int horizOffsetX, ref int vertOffsetY)
        {
            // Moves the running offset past the previous display. In horizontal flow it moves
            // right (+width) for left-side locations and left (-width) for the rest; in vertical
            // flow it moves down (+height) for top and outside locations and up (-height) for
            // bottom ones. Example: after a 200-wide left-outside display at x 4, the next
            // horizontal one starts at 204.
            if(flowDirection == DiagramFlowDirectionType.Horizontal)
            {
                if (diagram.Location == DiagramLocationType.LeftBottomInside || diagram.Location == DiagramLocationType.LeftTopInside ||
                    diagram.Location == DiagramLocationType.LeftOutside)
                {
                    horizOffsetX += diagram.Width;
                }
                else
                {
                    horizOffsetX -= diagram.Width;
                }
            }
            else
            {
                if (diagram.Location == DiagramLocationType.LeftTopInside || diagram.Location == DiagramLocationType.RightTopInside ||
                    diagram.Location == DiagramLocationType.LeftOutside || diagram.Location == DiagramLocationType.RightOutside)
                {
                    vertOffsetY += diagram.Height;
                }
                else
                {
                    vertOffsetY -= diagram.Height;
                }
            }
        }

        /// <summary>
        /// Advances the offset of this display's flow past the previous display in that flow, then
        /// draws at the resulting point. horizOffsetX and vertOffsetY are ref, so the advance
        /// carries over to the next display, while the horizontal chain keeps its y and the
        /// vertical chain its x. Left locations put the image's left edge at the offset, right
        /// locations its right edge, and bottom locations its bottom edge.
        /// </summary>
        private void drawDiagramImage(System.Drawing.Graphics g, DiagramDisplay diagram, DiagramDisplay prevHorizDiagram, DiagramDisplay prevVertDiagram, ref int horizOffsetX, int horizOffsetY, int vertOffsetX, ref int vertOffsetY, DiagramLocationType location)
        {
            /* Incrementing offset 
             * 1) The first time is ZERO offset for this location
             * ZERO OFFSET    Horiz   - (1) [0,0]  next (2) [ WidthCurrentDiagram, +HeightCurrentDiagram]
             *                           (2) [-WidthCurrentDiagram etc...
             *                Vert    - (1) [0,0]  next (2) [+WidthCurrentDiagram, HeightCurrentDiagram]
             *                           (2) [WidthCurrentDiagram , -HeightCurrentDiagram] ...
            */

            if (prevHorizDiagram != null && diagram.FlowDirection == DiagramFlowDirectionType.Horizontal)
            {
                incrementDiagramOffset(prevHorizDiagram, diagram.FlowDirection, ref horizOffsetX, ref vertOffsetY);
            }
            if (prevVertDiagram != null && diagram.FlowDirection == DiagramFlowDirectionType.Vertical)
            {
                incrementDiagramOffset(prevVertDiagram, diagram.FlowDirection, ref horizOffsetX, ref vertOffsetY);
            }

            int xOffset, yOffset;
            // The first display of a location uses the horizontal start point, which callers set
            // equal to the vertical one.
            if (prevHorizDiagram == null && prevVertDiagram == null)
            {
                //First diagram for this location
                xOffset = horizOffsetX; yOffset = horizOffsetY;
            }
            else if (diagram.FlowDirection == DiagramFlowDirectionType.Horizontal)
            {
                xOffset = horizOffsetX; yOffset = horizOffsetY;
            }
            else 
            {
                xOffset = vertOffsetX; yOffset = vertOffsetY;
            }

            //Draw Image
            switch (location)
            {
                case DiagramLocationType.LeftTopInside:
                case DiagramLocationType.LeftOutside:
                    g.DrawImageUnscaled(diagram.ActiveScreenShot, xOffset, yOffset);
                    break;
                case DiagramLocationType.RightTopInside:
                case DiagramLocationType.RightOutside:
                    g.DrawImageUnscaled(diagram.ActiveScreenShot, xOffset - diagram.Width, yOffset);
                    break;
                case DiagramLocationType.LeftBottomInside:
                    g.DrawImageUnscaled(diagram.ActiveScreenShot, xOffset, yOffset - diagram.Height);
                    break;
                case DiagramLocationType.RightBottomInside:
                    g.DrawImageUnscaled(diagram.ActiveScreenShot, xOffset - diagram.Width, yOffset - diagram.Height);
                    break;
            }
        }

        //Draws all diagram images with same location - flowdirection
        private void drawDiagramImages(System.Drawing.Graphics g, IEnumerable<DiagramDisplay> diagramDisplays, int horizOffsetX, int horizOffsetY, int vertOffsetX, int vertOffsetY, DiagramLocationType location)
        {
            // A display with flow direction disabled becomes the predecessor in both chains, so
            // the next display in either flow starts after it; otherwise only the chain of its own
            // flow advances. The offsets are value parameters, so each location starts from the
            // point its caller passes.
            if (diagramDisplays.Count() > 0)
            {
                DiagramDisplay prevHorizDiagramDisplay = null;
                DiagramDisplay prevVertDiagramDisplay = null;
                foreach (DiagramDisplay display in diagramDisplays)
                {
                    drawDiagramImage(g, display, prevHorizDiagramDisplay, prevVertDiagramDisplay, ref horizOffsetX, horizOffsetY, vertOffsetX, ref vertOffsetY, location);
                    
                    //Increment positions for horizontal or vertical flow direction
                    if (!display.IsEnabledFlowDirection)
                    {
                        //Increment horiz and vert offset
                        prevHorizDiagramDisplay = prevVertDiagramDisplay = display;
                    }
                    else if (display.FlowDirection == DiagramFlowDirectionType.Horizontal)
                    {
                        prevHorizDiagramDisplay = display;
                        //Increment horiz offset
                    }
                    else
                    {
                        prevVertDiagramDisplay = display;
                        //Increment vert offset
                    }
                }
            }
        }

        /// <summary>
        /// Returns the scene image unchanged when no display is shown. Otherwise it draws on a
        /// white frame of the full video size at the primary monitor's DPI: left-outside diagrams
        /// from the margin, the scene shifted right past them, inside diagrams anchored to the
        /// scene image's corners, and right-outside diagrams against the frame's right margin.
        /// </summary>
        private Bitmap joinStructureWithDiagramImages(Bitmap structureImage, IEnumerable<DiagramDisplay> diagramDisplays)
        {
            if (diagramDisplays == null || diagramDisplays.Count() == 0)
            {
                return structureImage;
            }

            var structureImageWidth = structureImage != null ? structureImage.Width : 0;
            var structureImageHeight = structureImage != null ? structureImage.Height : 0;

            Bitmap bitmap = new Bitmap(VideoWidth, VideoHeight);
            int dpi = Utils.HelperFunctions.GetDpiOfPrimaryMonitor();
            bitmap.SetResolution(dpi, dpi);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.White);

                var outsideLeft = diagramDisplays.Where(d => d.Location == DiagramLocationType.LeftOutside);
                var outsideRight = diagramDisplays.Where(d => d.Location == DiagramLocationType.RightOutside);
                var insideLeftTop = diagramDisplays.Where(d => d.Location == DiagramLocationType.LeftTopInside);
                var insideRightTop = diagramDisplays.Where(d => d.Location == DiagramLocationType.RightTopInside);
                var insideLeftBottom = diagramDisplays.Where(d => d.Location == DiagramLocationType.LeftBottomInside);
                var insideRightBottom = diagramDisplays.Where(d => d.Location == DiagramLocationType.RightBottomInside);

                int structureImageX = 0;
                int offsetX = diagramMargin;
                int offsetY = diagramMargin;
                int posX = offsetX;
                int posY = offsetY;
                if (outsideLeft.Count() > 0)
                {
                    drawDiagramImages(g, outsideLeft, offsetX, offsetY, posX, posY, DiagramLocationType.LeftOutside);

                    var horizontalDisplaysWidths = outsideLeft.Where(d => !d.IsEnabledFlowDirection || d.FlowDirection == DiagramFlowDirectionType.Horizontal).Select(d => d.Width).Sum();
                    var verticalDisplaysWidths = outsideLeft.Where(d => !d.IsEnabledFlowDirection || d.FlowDirection == DiagramFlowDirectionType.Vertical).Select(d => d.Width).Max();

                    // Example: one left-outside display 300 wide makes both sums 300, so the scene
                    // image starts at x 304.
                    structureImageX = Math.Max(horizontalDisplaysWidths, verticalDisplaysWidths) + diagramMargin;
                }

                if (structureImage != null)
                {
                    // Drawn unscaled at y 0; its size already matches the frame height and the
                    // width left over.
                    g.DrawImageUnscaled(structureImage, structureImageX, 0);
                }
                
                if (insideLeftTop.Count() > 0)
                {
                    offsetX = posX = structureImageX + diagramMargin;
                    offsetY = posY = diagramMargin;
                    drawDiagramImages(g, insideLeftTop, offsetX, offsetY, posX, posY, DiagramLocationType.LeftTopInside);
                }
                if (insideLeftBottom.Count() > 0)
                {
                    offsetX = posX = structureImageX + diagramMargin;
                    // Bottom anchors sit one margin above the scene image's bottom edge;
                    // drawDiagramImage subtracts the display height from there.
                    offsetY = posY = structureImageHeight - diagramMargin;
                    drawDiagramImages(g, insideLeftBottom, offsetX, offsetY, posX, posY, DiagramLocationType.LeftBottomInside);
                }
                if (insideRightTop.Count() > 0)
                {
                    offsetX = posX = (structureImageX + structureImageWidth);
                    offsetY = posY = diagramMargin;
                    drawDiagramImages(g, insideRightTop, offsetX, offsetY, posX, posY, DiagramLocationType.RightTopInside);
                }
                if (insideRightBottom.Count() > 0)
                {
                    offsetX = posX = structureImageX + (structureImageWidth - diagramMargin);
                    offsetY = posY = structureImageHeight - diagramMargin;
                    drawDiagramImages(g, insideRightBottom, offsetX, offsetY, posX, posY, DiagramLocationType.RightBottomInside);
                }
                if (outsideRight.Count() > 0)
                {
                    // Right-outside displays are anchored to the frame's right margin, not to the
                    // scene image.
                    offsetX = posX = VideoWidth - diagramMargin;
                    offsetY = posY = diagramMargin;
                    drawDiagramImages(g, outsideRight, offsetX, offsetY, posX, posY, DiagramLocationType.RightOutside);
                }

            }
            return bitmap;
        }

        /// <summary>
        /// Shifting by 20 gives whole mebibytes rounded down, and the threshold is 30. So a file of
        /// up to 31,457,279 bytes is kept (29), while one of 31,457,280 bytes is not (30). A null,
        /// empty or missing path gives false.
        /// </summary>
        private bool keepFileInMemory(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                var fileInfo = new FileInfo(filePath);
                var sizeInMb = fileInfo.Length >> 20;
                if (keepInMemoryDefaultMaxSize > sizeInMb)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the preview highlight, then either starts a full render or, during a run,
        /// requests cancellation. Before starting, it asks whether to replace an existing file and
        /// stops unless the answer is OK; it then saves the settings as defaults and shows the
        /// progress bar.
        /// </summary>
        private void startCancelAnimationExecute(object param)
        {
            ShownFirstFrame = false;
            ShownActiveFrame = false;
            ShownLastFrame = false;

            if (!WorkInProgress)
            {
                if (!string.IsNullOrWhiteSpace(outputFilename))
                {
                    if (File.Exists(OutputFilename))
                    {
                        var result = WindowManager.ReportMessage(string.Format("Animation \"{0}\" already exists.\nDo you want to replace it?", Path.GetFileName(OutputFilename)), "Animation already exists!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                        if (result != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                }

                saveStaticProperties();

                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }

                AnimationProgressVisibility = Visibility.Visible;
                createAnimationFromSteps(stepsToAnimate, false);
            }
            else
            {
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }

                CancelProcess();
            }
        }

        /// <summary>
        /// Renders only the first step as a preview, without writing a file. UpdateFramePreview
        /// calls this too, so an automatic refresh during a run cancels that run instead of
        /// previewing.
        /// </summary>
        private void showFirstFrameExecute(object param)
        {
            ShownFirstFrame = true;
            ShownActiveFrame = false;
            ShownLastFrame = false;

            if (!WorkInProgress)
            {
                saveStaticProperties();
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }
                AnimationProgressVisibility = Visibility.Collapsed;
                createAnimationFromSteps(new AnalysisStep[] { stepsToAnimate.First() }, true);
            }
            else
            {
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }

                CancelProcess();
            }
        }

        /// <summary>
        /// Same as the first-frame preview, but for the step that was active when the dialog
        /// opened.
        /// </summary>
        private void showActiveFrameExecute(object param)
        {
            ShownFirstFrame = false;
            ShownActiveFrame = true;
            ShownLastFrame = false;

            if (!WorkInProgress)
            {
                saveStaticProperties();
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }
                AnimationProgressVisibility = Visibility.Collapsed;
                createAnimationFromSteps(new AnalysisStep[] { initialActiveStep }, true);
            }
            else
            {
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }

                CancelProcess();
            }
        }

        /// <summary>
        /// Same as the first-frame preview, for the last animated step.
        /// </summary>
        private void showLastFrameExecute(object param)
        {
            ShownFirstFrame = false;
            ShownActiveFrame = false;
            ShownLastFrame = true;

            if (!WorkInProgress)
            {
                saveStaticProperties();
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }
                AnimationProgressVisibility = Visibility.Collapsed;
                createAnimationFromSteps(new AnalysisStep[] { stepsToAnimate.Last() }, true);
            }
            else
            {
                if (waitCursor == null)
                {
                    waitCursor = new WaitCursor();
                }

                CancelProcess();
            }
        }

        private void sceneTranslateLeftExecute(object param)
        {
            TranslateXInProcents -= this.translateDeltaInProcents;
        }

        private void sceneTranslateRightExecute(object param)
        {
            TranslateXInProcents += this.translateDeltaInProcents;
        }

        private void sceneTranslateUpExecute(object param)
        {
            TranslateYInProcents += this.translateDeltaInProcents;
        }

        private void sceneTranslateDownExecute(object param)
        {
            TranslateYInProcents -= this.translateDeltaInProcents;
        }

        private void testingExecute(object param)
        {
            AvailableDiagramDisplays[0].Diagram = AvailableDiagrams.ElementAt(0);
            AvailableDiagramDisplays[0].IsEnabled = true;
            AvailableDiagramDisplays[0].Location = DiagramLocationType.LeftOutside;
        }

        /// <summary>
        /// Start/cancel stays enabled during a run so it can cancel; it needs only a non-blank
        /// output path.
        /// </summary>
        private bool startCancelAnimationCanExecute(object param)
        {
            return (!string.IsNullOrWhiteSpace(OutputFilename));
        }

        /// <summary>
        /// Opens the file through the shell, that is with the player associated with .avi files;
        /// start failures are shown in a message instead of being thrown.
        /// </summary>
        private void showVideoExecute(object param)
        {
            if (!File.Exists(OutputFilename))
            {
                WindowManager.ReportMessage("File '" + OutputFilename + "' does not exist!", "Can not show video", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(OutputFilename) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                WindowManager.ReportMessage("Can not show video in default video player." + Environment.NewLine + ex.Message, "Video playback error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Disabled during a run and until the output file exists.
        /// </summary>
        private bool showVideoCanExecute(object param)
        {
            return (!WorkInProgress && !string.IsNullOrEmpty(OutputFilename) && File.Exists(OutputFilename));
        }

        private bool showFrameCanExecute(object param)
        {
            return !WorkInProgress;
        }

        /// <summary>
        /// Offers only .avi files and starts in the project directory when a project is open; a
        /// cancelled file dialog keeps the current path.
        /// </summary>
        private void browseForOutputFileExecute(object param)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Avi file (*.avi)|*.avi";
            var prj = WindowManager.CurrentInstance.CurrentProject;
            if (prj != null)
            {
                dlg.InitialDirectory = prj.ProjectDirectory;
            }
            if (dlg.ShowDialog() == true)
            {
                OutputFilename = dlg.FileName;
            }
        }

        protected override bool OKCanExecute
        {
            //if no animation is in progress, the OK command can be executed
            get
            {
                return !this.WorkInProgress;
            }
        }

        /// <summary>
        /// Requests cancellation, stores the settings as defaults, reverts scene styling and step
        /// memory flags, then reactivates the initial step. The full scene refresh is skipped when
        /// that step is already active with its model loaded. Finally the project is marked as
        /// needing to be saved.
        /// </summary>
        protected override void OKExecute()
        {
            //cancel animation if it is running, causing the scene display to update back to the active step
            CancelProcess();

            //save the state so it could be restored by a subsequent undo action
            saveStaticProperties();

            //reset the layout to the state before the animation
            RestoreState();
            bool refreshScene = true;
            if (initialActiveStep != null && initialActiveStep.IsActive && initialActiveStep.ModelInMemory)
            {
                refreshScene = false;
            }
            ActivateInitialStep();
            if (refreshScene)
            {
                sceneControlToGrab.Scene.PostProcessObject.ResetVisibleGroups();

                sceneControlToGrab.Scene.InvokeRedraw(true);
            }

            //indicate that the project was changed (to be saved)
            Analysis.Current.ParentProject.NeedToSave = true;

            base.OKExecute();
        }

        protected override void RestoreState()
        {
            // A redraw is needed if any styling value differs from the snapshot, or if any of the
            // three fixes stored on the post-processing object is on, because all three are
            // switched off below whatever their earlier values.
            bool refreshShownControl = postProcess.FontSize != savedFontSize ||
                                       postProcess.LineWidth != savedLineWidth ||
                                       postProcess.LineWidth1DElements != savedLineWidth1DElements ||
                                       postProcess.QuadraticsSize != savedQuadraticsSize ||
                                       postProcess.Evolution1DIsFixedDisplacement ||
                                       postProcess.VectorIsFixedMaxLength || postProcess.TensorIsFixedMaxLength;

            postProcess.FontSize = savedFontSize;
            postProcess.LineWidth = savedLineWidth;
            postProcess.LineWidth1DElements = savedLineWidth1DElements;
            postProcess.QuadraticsSize = savedQuadraticsSize;
            postProcess.Evolution1DIsFixedDisplacement = false;
            postProcess.VectorIsFixedMaxLength = false;
            postProcess.TensorIsFixedMaxLength = false;

            // Each diagram display reverts to what SaveDiagramState captured.
            foreach (DiagramDisplay display in AvailableDiagramDisplays)
            {
                display.RestoreDiagramState();
            }

            //restore the keep model in memory settings (will cause the deactivated steps to be removed from memory)
            stepsToAnimate.First().KeepModelInMemory = savedKeepInMemoryFirstStep;
            // Models of edge steps that were not kept before the dialog opened are unloaded, and
            // steps the constructor newly marked lose that mark.
            if (!savedKeepInMemoryFirstStep)
            {
                stepsToAnimate.First().RemoveModel();
            }

            if (!savedKeepInMemoryActiveStep && initialActiveStep != null)
            {
                if (stepsToAnimate.Contains(initialActiveStep) && stepsToAnimate.Last() != initialActiveStep)
                {
                    initialActiveStep.KeepModelInMemory = savedKeepInMemoryActiveStep;
                    if (savedKeepInMemoryActiveStep)
                    {
                        initialActiveStep.RemoveModel();
                    }
                }
            }

            stepsToAnimate.Last().KeepModelInMemory = savedKeepInMemoryLastStep;
            if (!savedKeepInMemoryLastStep)
            {
                stepsToAnimate.Last().RemoveModel();
            }

            if (refreshShownControl)
            {
                sceneControlToGrab.Scene.InvokeRedraw();
            }
        }

        /// <summary>
        /// Called in the constructor before the dialog alters anything. The active-step flag is
        /// captured only when that step belongs to the animated range.
        /// </summary>
        protected override void SaveState()
        {
            savedKeepInMemoryFirstStep = stepsToAnimate.First().KeepModelInMemory;
            if (initialActiveStep != null && stepsToAnimate.Contains(initialActiveStep))
            {
                savedKeepInMemoryActiveStep = initialActiveStep.KeepModelInMemory;
            }
            savedKeepInMemoryLastStep = stepsToAnimate.Last().KeepModelInMemory;

            savedFontSize = postProcess.FontSize;
            savedLineWidth = postProcess.LineWidth;
            savedLineWidth1DElements = postProcess.LineWidth1DElements;
            savedQuadraticsSize = postProcess.QuadraticsSize;

            foreach (DiagramDisplay display in AvailableDiagramDisplays)
            {
                display.SaveDiagramState();
            }

            base.SaveState();
        }

        /// <summary>
        /// Only requests cancellation: the worker stops at its next check, and RunWorkerCompleted
        /// then does the cleanup. Does nothing when no render is running.
        /// </summary>
        public void CancelProcess()
        {
            if (backgroundWorker != null)
            {
                if (backgroundWorker.IsBusy)
                {
                    backgroundWorker.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Deactivates the step left by the last render, loads the initial step's model if needed,
        /// activates it and refreshes the monitors. Has no effect without an initial step.
        /// </summary>
        public void ActivateInitialStep()
        {
            if (initialActiveStep != null)
            {
                if (lastAnimatedStep != null)
                {
                    lastAnimatedStep.Deactivate(false);
                }

                if (!initialActiveStep.ModelInMemory)
                {
                    initialActiveStep.LoadModel();
                }

                initialActiveStep.Activate();

                Analysis.Current.UpdateMonitors();
            }
        }

        /// <summary>
        /// Reruns the preview button that was last used; the commands set only one of these flags
        /// at a time, and with none set nothing is rendered.
        /// </summary>
        public void UpdateFramePreview()
        {
            if (shownFirstFrame)
            {
                showFirstFrameExecute(null);
            }
            if (shownActiveFrame)
            {
                showActiveFrameExecute(null);
            }
            if (shownLastFrame)
            {
                showLastFrameExecute(null);
            }
        }

        /// <summary>
        /// Index of the diagram point to highlight for a step: with per-iteration tracking, the
        /// iterations of all earlier steps; otherwise the number of earlier steps. A step still
        /// analysing or interrupted subtracts one, so 3 earlier steps give 3, or 2 while the step
        /// is analysing.
        /// </summary>
        public static int GetIndexOfHighlightedPoint(AnalysisStep step, TrackingOptions monitorType)
        {
            int pointIndex = -1;

            if (monitorType == TrackingOptions.EachIteration)
            {
                //actualIterations are in all previous steps + total number of preceding iterations in previous steps
                pointIndex = Analysis.Current.GetNumberOfPreviousIterations(step);
            }
            else
            {
                //all steps until active step + accepted iterations before active steps
                pointIndex = Analysis.Current.GetNumberOfPreviousSteps(step);
            }

            //If the step is not converged yet, we don't need the last point for comparison, because the pointIndex is already for the next point
            if (step.State == AnalysisStepState.Interrupted ||
                step.State == AnalysisStepState.Analysing)
            {
                pointIndex--;
            }

            return pointIndex;
        }

        /// <summary>
        /// Enables the flow-direction choice for a shown display only when an earlier shown display
        /// has the same location; the first shown display is always disabled. Example: shown
        /// displays at LeftOutside, RightOutside and LeftOutside get false, false and true.
        /// ElementAt(counterOfCurrent) enumerates the query again and yields the current display.
        /// </summary>
        public void UpdateFlowDirectionsIsEnabled()
        {
            var prevShown = true;
            var counterOfCurrent = 0;
            bool isFlowDirectionEnabled;
            var shownDisplays = AvailableDiagramDisplays.Where(display => display.IsEnabled);
            foreach (DiagramDisplay display in shownDisplays)
            {
                if (prevShown)
                {
                    display.IsEnabledFlowDirection = false;
                }
                else
                {
                    isFlowDirectionEnabled = false;
                    for (int i = 0; i < counterOfCurrent; i++)
                    {
                        if (shownDisplays.ElementAt(counterOfCurrent).Location == shownDisplays.ElementAt(i).Location)
                        {
                            isFlowDirectionEnabled = true;
                        }
                    }
                    display.IsEnabledFlowDirection = isFlowDirectionEnabled;
                }
                prevShown = false;
                counterOfCurrent++;
            }
        }
    }
}
