/*
 * Turns one diagram window's Diagram into a configurable overlay for an animation frame, with
 * options for size, location, flow direction, display type and enabled state. The styling
 * properties (font, line, grid, point size) read and write the shared Diagram object itself.
 * Setters ask the parent AnimationCreatorViewModel to refresh its frame preview unless the
 * initializing flag is set, and the constructors and BeginDontUpdatePreview/EndDontUpdatePreview
 * set that flag to suppress refreshes. Rendering runs in order: PrepareToRender, then
 * TakeScreenShotsUpToActiveStep, then RestoreDiagramSettings, which undoes the window and axis
 * changes. Serialize and DeserializeFrom store the layout options in a Diagram XML element and
 * match the window by its name.
 */
namespace AtenaStudio.ViewModel
{
    using AtenaStudio.ObjectModel;
    using AtenaStudio.UserInterface;
    using AtenaStudio.Utils;
    using RennoVex;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    public class DiagramDisplay : ViewModelBase
    {

        /// <summary>
        /// Keyed by AnalysisStep.Number. TakeScreenShotsUpToActiveStep fills it after
        /// clearScreenShots has disposed every earlier bitmap and emptied the dictionary.
        /// </summary>
        private Dictionary<int, Bitmap> screenShots;

        private int id;

        public Bitmap ActiveScreenShot { get; set; }

        //holds Screenshot of DiagramWindow for shown AnalysisStep

        public Dictionary<int, Bitmap> ScreenShots { get { return screenShots; } }


        /// <summary>
        /// Written to and read back from the Id XML attribute; the copy constructor passes it on
        /// unchanged.
        /// </summary>
        public int Id { get { return id; } }


        private int width;

        private int height;

        /// <summary>
        /// Tab index that PrepareDiagramWindowToRender fills through an out parameter and
        /// AttachDiagramWindowToPane later receives back; it is -1 until PrepareToRender runs.
        /// </summary>
        private int belongsToTab;

        /// <summary>
        /// Snapshot of the Diagram's axis limits taken by saveValueSettings during PrepareToRender
        /// and written back by restoreValueSettings during RestoreDiagramSettings.
        /// </summary>
        double savedXMinValue, savedXMaxValue, savedYMinValue, savedYMaxValue;

        private bool isEnabled;

        /// <summary>
        /// Result of PrepareDiagramWindowToRender; when true, RestoreDiagramSettings reattaches the
        /// window to the remembered pane and tab.
        /// </summary>
        private bool isShownAsFloating;

        private bool savedUseXAutoMinValue,savedUseXAutoMaxValue,savedUseYAutoMinValue,savedUseYAutoMaxValue;

        public int BelongsToTab { get { return belongsToTab; } }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    // This call runs even while initializing, so parentViewModel must already be
                    // assigned before IsEnabled is set; the constructor assigns it first.
                    this.parentViewModel.UpdateFlowDirectionsIsEnabled();
                    // The preview refresh is skipped while initializing (constructors,
                    // BeginDontUpdatePreview), when no Diagram is set, or when the parent
                    // disallows automatic updates; the other setters repeat the same guard.
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (this.width != value)
                {
                    // Height is scaled by the ratio of the requested width to the old width,
                    // before clamping and truncated toward zero. For example, 200x100 set to Width
                    // 300 gives factor 1.5 and height 150.
                    if (initializing == false && KeepAspectRatio)
                    {
                        int oldHeight = this.height;
                        int oldWidth = this.width;
                        double newWidth = value;
                        double factor = newWidth / oldWidth;
                        double newHeight = factor * oldHeight;
                        this.height = (int)newHeight;
                        OnPropertyChanged("Height");
                    }


                    // Clamps to the range 1 to VideoWidth, so with VideoWidth 1920 a value of 2500
                    // becomes 1920 and 0 becomes 1; if VideoWidth is below 1, Math.Max still
                    // yields 1.
                    this.width = Math.Max(1, Math.Min(value, this.parentViewModel.VideoWidth));
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    this.OnPropertyChanged("Width");
                }
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {

                if (this.height != value)
                {
                    // Mirror of the Width setter: with 200x100 and Height set to 50, the factor is
                    // 0.5 and the width becomes 100.
                    if (initializing == false && KeepAspectRatio)
                    {
                        int oldHeight = this.height;
                        int oldWidth = this.width;
                        double newHeight = value;
                        double factor = newHeight / oldHeight;
                        double newWidth = factor * oldWidth;
                        this.width = (int)newWidth;
                        OnPropertyChanged("Width");
                    }

                    // Clamps to the range 1 to VideoHeight in the same way Width is clamped to
                    // VideoWidth.
                    this.height = Math.Max(1, Math.Min(value, this.parentViewModel.VideoHeight)); ;
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    this.OnPropertyChanged("Height");
                }
            }
        }

        private Diagram diagram;

        private DiagramWindow diagramWindow;

        public Diagram Diagram
        {
            get
            {
                return this.diagram;
            }
            set
            {

                if (this.diagram != value)
                {
                    this.diagram = value;
                    // Picks the first window whose Diagram compares equal to the new one; if there
                    // is none, DiagramWindow and DiagramView become null.
                    this.diagramWindow = WindowManager.CurrentInstance.DiagramWindows.FirstOrDefault(window => window.Diagram == diagram);

                    if (initializing == false && this.diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();

                    // The styling getters read from the Diagram, so swapping it changes all of
                    // them and each needs a change notice.
                    this.OnPropertyChanged("FontSize");
                    this.OnPropertyChanged("FontWeight");
                    this.OnPropertyChanged("LineThickness");
                    this.OnPropertyChanged("GridLineThickness");
                    this.OnPropertyChanged("PointSize");
                    this.OnPropertyChanged("IsSetDiagram");
                    this.OnPropertyChanged("Diagram");
                }
            }
        }

        public DiagramWindow DiagramWindow { get { return diagramWindow; } }

        public DiagramView DiagramView
        {
            get
            {
                if (diagramWindow == null)
                    return null;
                return diagramWindow.diagramView;
            }
        }

        public double[] AvailableFontSizes { get; private set; }

        public double FontSize
        {
            get
            {
                // FontSize and the other styling properties dereference the Diagram directly, so
                // they require a Diagram to be set.
                return diagram.FontSize;
            }

            set
            {
                if (this.diagram.FontSize != value)
                {
                    this.diagram.FontSize = value;
                    if (initializing == false && this.diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    this.OnPropertyChanged("FontSize");
                }
            }
        }

        public DiagramLocationType[] AvailableLocations { get; private set; }

        private DiagramLocationType location;

        public DiagramLocationType Location
        {
            get
            {
                return this.location;
            }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    // A location change also goes to the parent, which re-evaluates which flow
                    // directions are enabled.
                    this.parentViewModel.UpdateFlowDirectionsIsEnabled();
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    this.OnPropertyChanged("Location");
                }
            }
        }

        public DiagramFlowDirectionType[] AvailableFlowDirections { get; private set; }


        private DiagramFlowDirectionType flowDirection;

        public DiagramFlowDirectionType FlowDirection
        {
            get
            {
                return this.flowDirection;
            }
            set
            {
                if (this.flowDirection != value)
                {
                    this.flowDirection = value;
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    this.OnPropertyChanged("FlowDirection");
                }
            }
        }

        private bool isEnabledFlowDirection;

        public bool IsEnabledFlowDirection
        {
            get
            {
                return isEnabledFlowDirection;
            }
            // This setter only raises a change notice; unlike the layout setters it never requests
            // a preview refresh.
            set
            {
                if (isEnabledFlowDirection != value)
                {
                    isEnabledFlowDirection = value;
                    OnPropertyChanged("IsEnabledFlowDirection");
                }
            }
        }



        /// <summary>
        /// Pane the window was docked in, captured by PrepareToRender through an out parameter and
        /// handed back to AttachDiagramWindowToPane.
        /// </summary>
        private AvalonDock.DocumentPane belongsToPane;



        public DiagramDisplayType[] AvailableDisplayTypes { get; private set; }

        private DiagramDisplayType displayType;

        public DiagramDisplayType DisplayType
        {
            get
            {
                return displayType;
            }
            set
            {
                if (displayType != value)
                {
                    displayType = value;
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    OnPropertyChanged("DisplayType");
                }
            }
        }

        public double[] AvailableLineThicknessValues { get; private set; }


        public double LineThickness
        {
            get
            {
                // The value lives on the Diagram object that the DiagramWindow also holds, so
                // editing it here changes that diagram too; SaveDiagramState and
                // RestoreDiagramState snapshot these styling values.
                return Diagram.LineThickness;
            }
            set
            {
                if (Diagram.LineThickness != value)
                {
                    Diagram.LineThickness = value;

                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();

                    OnPropertyChanged("LineThickness");

                }
            }
        }

        public double[] AvailableGridLineThicknessValues { get; private set; }

        public double GridLineThickness
        {
            get
            {
                return Diagram.GridLineThickness;
            }
            set
            {
                if (Diagram.GridLineThickness != value)
                {
                    Diagram.GridLineThickness = value;
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    OnPropertyChanged("GridLineThickness");
                }
            }
        }

        public DiagramFontWeights[] AvailableFontWeights { get; private set; }


        public DiagramFontWeights FontWeight
        {
            get
            {
                return Diagram.FontWeight;
            }
            set
            {
                if (Diagram.FontWeight != value)
                {
                    Diagram.FontWeight = value;
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    OnPropertyChanged("FontWeight");
                }
            }
        }

        public double[] AvailablePointSizeValues { get; private set; }


        public double PointSize
        {
            get
            {
                return Diagram.PointSize;
            }
            set
            {
                if (Diagram.PointSize != value)
                {
                    Diagram.PointSize = value;
                    if (initializing == false && this.Diagram != null && parentViewModel.CanUpdatePreviewAutomatically)
                        parentViewModel.UpdateFramePreview();
                    OnPropertyChanged("PointSize");
                }
            }
        }

        private bool keepAspectRatio;

        /// <summary>
        /// Only raises a notice; the Width and Height setters read it when not initializing.
        /// </summary>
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

        /// <summary>
        /// Border flag as it was before PrepareToRender forced it on; RestoreDiagramSettings writes
        /// it back.
        /// </summary>
        private bool wasDrawnBorder;

        /// <summary>
        /// Without a Diagram nothing is captured and the previous snapshot remains.
        /// </summary>
        private void saveValueSettings()
        {

            if (Diagram != null)
            {
                savedUseXAutoMinValue = Diagram.UseXAutoMinValue;
                savedUseXAutoMaxValue = Diagram.UseXAutoMaxValue;
                savedUseYAutoMinValue = Diagram.UseYAutoMinValue;
                savedUseYAutoMaxValue = Diagram.UseYAutoMaxValue;

                savedXMinValue = Diagram.XMinValue;
                savedXMaxValue = Diagram.XMaxValue;
                savedYMinValue = Diagram.YMinValue;
                savedYMaxValue = Diagram.YMaxValue;
            }
        }

        private void restoreValueSettings()
        {
            if(Diagram != null)
            {
                Diagram.UseXAutoMinValue = savedUseXAutoMinValue;
                Diagram.UseXAutoMaxValue = savedUseXAutoMaxValue;
                Diagram.UseYAutoMinValue = savedUseYAutoMinValue;
                Diagram.UseYAutoMaxValue = savedUseYAutoMaxValue;


                Diagram.XMinValue = savedXMinValue;
                Diagram.XMaxValue = savedXMaxValue;
                Diagram.YMinValue = savedYMinValue;
                Diagram.YMaxValue = savedYMaxValue;
            }
        }



        /// <summary>
        /// While true, setters still store values and raise notices but skip both the preview
        /// refresh and the aspect-ratio coupling.
        /// </summary>
        private bool initializing;

        private AnimationCreatorViewModel parentViewModel;

        /// <summary>
        /// Writes one Diagram element whose Name attribute, taken from DiagramWindow, is the key
        /// DeserializeFrom matches on, so DiagramWindow must not be null. Booleans are written as
        /// True or False, which the XAttribute bool cast reads back.
        /// </summary>
        public void Serialize(XmlWriter writer, bool isSelected)
        {
            writer.WriteStartElement("Diagram");
            writer.WriteAttributeString("Id", Id.ToString());
            writer.WriteAttributeString("Name", DiagramWindow.Name);
            writer.WriteAttributeString("IsEnabled", IsEnabled.ToString());
            writer.WriteAttributeString("Location", Location.ToString());
            writer.WriteAttributeString("FlowDirection", FlowDirection.ToString());
            writer.WriteAttributeString("Height", Height.ToString());
            writer.WriteAttributeString("Width", Width.ToString());
            writer.WriteAttributeString("KeepAspectRatio", KeepAspectRatio.ToString());
            writer.WriteAttributeString("DisplayType", DisplayType.ToString());

            // The attribute is written only when the display is selected; DeserializeFrom treats a
            // missing attribute as false.
            if (isSelected)
                writer.WriteAttributeString("IsSelected", isSelected.ToString());


            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when Id or Name is missing or when no window with that name holds a
        /// Diagram. The display is built with frame size 0, so width and height are 1 unless the
        /// Height and Width attributes override them.
        /// </summary>
        public static DiagramDisplay DeserializeFrom(XElement element, AnimationCreatorViewModel viewModel, out bool isSelected)
        {
            isSelected = false;
            XAttribute attribute;


            attribute = element.Attribute("Id");
            if (attribute == null) return null;
            // The int cast throws FormatException on non-numeric text, whereas the enum attributes
            // below fall back to the constructor defaults through TryParse.
            int Id = (int)attribute;

            attribute = element.Attribute("Name");
            if (attribute == null)
                return null;
            string name = attribute.Value;

            DiagramWindow diagramWindow = WindowManager.CurrentInstance.DiagramWindows.FirstOrDefault(s => s.Name == name);
            if (diagramWindow == null || diagramWindow.Diagram == null)
                return null;
            DiagramDisplay display = new DiagramDisplay(Id, viewModel, 0, 0, diagramWindow.Diagram);



            attribute = element.Attribute("IsSelected");
            if (attribute != null)
                isSelected = (bool)attribute;

            attribute = element.Attribute("IsEnabled");
            // Fields are assigned directly rather than through properties, so no preview refresh,
            // flow-direction update, clamping or aspect-ratio scaling happens.
            if (attribute != null)
                display.isEnabled = (bool)attribute;

            attribute = element.Attribute("Location");
            if (attribute != null && Enum.TryParse(attribute.Value, out DiagramLocationType loc))
                display.location = loc;

            attribute = element.Attribute("FlowDirection");
            if (attribute != null && Enum.TryParse(attribute.Value, out DiagramFlowDirectionType flow))
                display.flowDirection = flow;

            attribute = element.Attribute("Height");
            if (attribute != null)
                display.height = (int)attribute;

            attribute = element.Attribute("Width");
            if (attribute != null)
                display.width = (int)attribute;

            attribute = element.Attribute("KeepAspectRatio");
            if (attribute != null)
                display.keepAspectRatio = (bool)attribute;

            attribute = element.Attribute("DisplayType");
            if (attribute != null && Enum.TryParse(attribute.Value, out DiagramDisplayType displayType))
                display.displayType = displayType;


            return display;

        }

        /// <summary>
        /// The default size is 30% of the frame, at least 1: a 1920x1080 frame gives 576x324 and a
        /// 0x0 frame gives 1x1. Everything runs with initializing set, and diagram must be non-null
        /// because the option lists read its current values.
        /// </summary>
        public DiagramDisplay(int id, AnimationCreatorViewModel viewModel, int frameWidth, int frameHeight, Diagram diagram)
        {
            this.initializing = true;
            this.id = id;
            this.parentViewModel = viewModel;
            this.width = Math.Max(1, (int)(0.3 * frameWidth));
            this.height = Math.Max(1, (int)(0.3 * frameHeight));
            // Going through the property looks up the matching window and raises the styling
            // notices.
            this.Diagram = diagram;
            this.AvailableLocations = HelperFunctions.GetValuesOfEnum<DiagramLocationType>();
            this.AvailableFlowDirections = HelperFunctions.GetValuesOfEnum<DiagramFlowDirectionType>();
            this.AvailableDisplayTypes = HelperFunctions.GetValuesOfEnum<DiagramDisplayType>();
            // The diagram's current size is appended so the list always contains it; after
            // sorting, Distinct drops a duplicate, so 12 stays once and 9 would sit between 8 and
            // 10.
            double[] fontSizes = new double[] { 8, 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, this.diagram.FontSize };
            this.AvailableFontSizes = fontSizes.OrderBy(x => x).Distinct().ToArray();
            this.AvailableFontWeights = HelperFunctions.GetValuesOfEnum<DiagramFontWeights>();
            this.AvailableLineThicknessValues = new double[] { 0.5, 1.0, 1.5, 2.0, 3.0, 4.0, 6.0, 8.0, 10.0, 15.0, 20.0, this.diagram.LineThickness }.OrderBy(x => x).Distinct().ToArray();
            this.AvailableGridLineThicknessValues = new double[] { 0.5, 1, 1.5, 2.0, 2.5, 3.0, 4.0, 6.0, 8.0, 10.0, this.diagram.GridLineThickness }.OrderBy(x => x).Distinct().ToArray();
            this.AvailablePointSizeValues = new double[] { 0.0, 1, 1.5, 2.0, 3.0, 4.0, 5.0, 7.0, 10.0, 12.0, this.diagram.PointSize }.OrderBy(x => x).Distinct().ToArray();
            this.Location = DiagramLocationType.LeftTopInside;
            this.DisplayType = DiagramDisplayType.Normal;
            this.FlowDirection = DiagramFlowDirectionType.Horizontal;
            this.IsEnabledFlowDirection = false;
            this.wasDrawnBorder = false;
            this.IsEnabled = false;
            this.isShownAsFloating = false;
            this.keepAspectRatio = true;
            this.belongsToPane = null;
            this.belongsToTab = -1;
            this.ActiveScreenShot = null;
            this.screenShots = new Dictionary<int, Bitmap>();
            this.initializing = false;
        }

        /// <summary>
        /// Builds defaults through the main constructor with frame size 0, then copies the
        /// settings; width and height are assigned directly without clamping. It starts with an
        /// empty ScreenShots dictionary and shares the same ActiveScreenShot Bitmap reference.
        /// </summary>
        public DiagramDisplay(DiagramDisplay display, AnimationCreatorViewModel parentViewModel) : this(display.Id, parentViewModel, 0, 0, display.Diagram)
        {
            this.initializing = true;
            this.width = display.Width;
            this.height = display.Height;
            // When the value is true this setter calls UpdateFlowDirectionsIsEnabled on the new
            // parent.
            this.IsEnabled = display.IsEnabled;
            this.Location = display.Location;
            this.FlowDirection = display.FlowDirection;
            this.DisplayType = display.DisplayType;
            this.ActiveScreenShot = display.ActiveScreenShot;
            this.KeepAspectRatio = display.KeepAspectRatio;
            this.initializing = false;
        }

        /// <summary>
        /// Bitmaps are disposed before removal, so any reference taken earlier from ScreenShots
        /// becomes unusable.
        /// </summary>
        private void clearScreenShots()
        {
            foreach (Bitmap b in screenShots.Select(b => b.Value))
            {
                b.Dispose();
            }
            screenShots.Clear();

        }

        /// <summary>
        /// Must run before TakeScreenShotsUpToActiveStep and requires DiagramWindow and
        /// DiagramView. For Growing and MovingPoint it switches off the four automatic axis flags
        /// after snapshotting them.
        /// </summary>
        public void PrepareToRender()
        {

            // The floating state, pane and tab are stored in fields so that RestoreDiagramSettings
            // can undo this step.
            isShownAsFloating = WindowManager.CurrentInstance.PrepareDiagramWindowToRender(DiagramWindow, true, out this.belongsToPane,out this.belongsToTab);
            saveValueSettings();

            if (DisplayType == DiagramDisplayType.Growing ||
                DisplayType == DiagramDisplayType.MovingPoint)
            {
                diagram.UseXAutoMinValue = false;
                diagram.UseXAutoMaxValue = false;
                diagram.UseYAutoMinValue = false;
                diagram.UseYAutoMaxValue = false;
            }

            wasDrawnBorder = DiagramView.DrawBorderArroundWindow;
            DiagramView.DrawBorderArroundWindow = true;

        }

        /// <summary>
        /// Only steps numbered at most the parent's InitialActiveStep get a bitmap, captured at
        /// this display's Width by Height with that step's point highlighted. For example, steps 1
        /// to 5 with active step 3 produce keys 1, 2 and 3.
        /// </summary>
        public void TakeScreenShotsUpToActiveStep(IEnumerable<AnalysisStep> steps)
        {
            clearScreenShots();

            foreach (var step in steps)
            {
                if (step.Number <= parentViewModel.InitialActiveStep.Number)
                {
                    DiagramWindow.Diagram.HighlightedPoint = AnimationCreatorViewModel.GetIndexOfHighlightedPoint(step, DiagramWindow.Diagram.MonitorType);
                    Bitmap bitmap = DiagramView.TakeScreenShot(this.Width, this.Height);
                    screenShots[step.Number] = bitmap;
                }
            }
            // The highlight is cleared once every step has been captured.
            DiagramWindow.Diagram.HighlightedPoint = null;
        }

        /// <summary>
        /// Reverses PrepareToRender: it reattaches a floating window, clears the highlight, puts
        /// back the border flag, sets the view's active step and restores the axis limits.
        /// </summary>
        public void RestoreDiagramSettings(AnalysisStep initialActiveStep)
        {
            if (isShownAsFloating)
                WindowManager.CurrentInstance.AttachDiagramWindowToPane(DiagramWindow, belongsToPane, belongsToTab);

            Diagram.HighlightedPoint = null;
            DiagramView.DrawBorderArroundWindow = wasDrawnBorder;
            DiagramView.ActiveStep = initialActiveStep;
            restoreValueSettings();
        }

        private double savedFontSize;

        private DiagramFontWeights savedFontWeight;

        private double savedLineThickness;
        private double savedGridLineThickness;
        private double savedPointSize;

        /// <summary>
        /// A snapshot separate from the render sequence. RestoreDiagramState writes straight to the
        /// Diagram, so this class raises no change notices and triggers no preview refresh.
        /// </summary>
        public void SaveDiagramState()
        {
            savedFontSize = diagram.FontSize;
            savedFontWeight = diagram.FontWeight;
            savedLineThickness = diagram.LineThickness;
            savedGridLineThickness = diagram.GridLineThickness;
            savedPointSize = diagram.PointSize;

        }

        public void RestoreDiagramState()
        {
            diagram.FontSize = savedFontSize;
            diagram.FontWeight = savedFontWeight;
            diagram.LineThickness = savedLineThickness;
            diagram.GridLineThickness = savedGridLineThickness;
            diagram.PointSize = savedPointSize;

        }

        /// <summary>
        /// Sets the same flag the constructors use, so until EndDontUpdatePreview the aspect-ratio
        /// coupling is also off.
        /// </summary>
        public void BeginDontUpdatePreview()
        {
            initializing = true;
        }

        public void EndDontUpdatePreview() { initializing = false; }
    }
}
