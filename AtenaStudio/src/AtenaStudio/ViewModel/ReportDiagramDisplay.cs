/*
 * Wraps one Diagram for report creation. The expected order of calls is PrepareToRender, then
 * TakeScreenShotsUpToActiveStep, then RestoreDiagramSettings. PrepareToRender records the window's
 * pane, tab and floating state along with the axis settings and border flag; it then switches off
 * the auto axis ranges for the growing and moving-point display types and forces a border.
 * TakeScreenShotsUpToActiveStep renders one bitmap per step up to the parent's initial active
 * step, moving the highlighted point each time. RestoreDiagramSettings uses the recorded state to
 * put everything back.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using AvalonDock;
using System.Drawing;

namespace AtenaStudio.ViewModel
{
    public class ReportDiagramDisplay : ViewModelBase
    {
        private Diagram diagram;
        private bool isEnabled;

        /// <summary>
        /// belongsToPane, belongsToTab and isShownAsFloating are filled by PrepareToRender and read
        /// by RestoreDiagramSettings; until then they hold null, -1 and false.
        /// </summary>
        private DocumentPane belongsToPane;
        private int belongsToTab;
        private bool isShownAsFloating;

        private bool savedUseXAutoMinValue;
        private bool savedUseXAutoMaxValue;
        private bool savedUseYAutoMinValue;
        private bool savedUseYAutoMaxValue;

        /// <summary>
        /// The border flag as it was before PrepareToRender forced it on.
        /// </summary>
        private bool wasDrawnBorder;

        private double savedXMinValue;
        private double savedXMaxValue;
        private double savedYMinValue;
        private double savedYMaxValue;

        /// <summary>
        /// Bitmaps keyed by step number, owned by this object: clearScreenShots disposes them
        /// before a new set is taken.
        /// </summary>
        private Dictionary<int, Bitmap> screenShots;
        private ReportCreatorViewModel parentViewModel;

        public ReportDiagramDisplay(Diagram diagram, ReportCreatorViewModel viewModel, bool isEnabled = false)
        {
            this.isEnabled = isEnabled;
            this.diagram = diagram;
            this.parentViewModel = viewModel;
            this.wasDrawnBorder = false;
            this.isShownAsFloating = false;
            this.belongsToPane = null;
            this.belongsToTab = -1;
            this.screenShots = new Dictionary<int, Bitmap>();

            this.AvailableDisplayTypes = HelperFunctions.GetValuesOfEnum<DiagramDisplayType>();
        }

        public string Title
        {
            get
            {
                return this.diagram.Title;
            }
        }

        public int BelongsToTab
        {
            get
            {
                return this.belongsToTab;
            }
        }

        public Bitmap TopScreenShot
        {
            get;
            set;
        }

        public Dictionary<int, Bitmap> ScreenShots
        {
            get
            {
                return this.screenShots;
            }
        }

        public DiagramDisplayType[] AvailableDisplayTypes
        {
            get;
            private set;
        }

        public Diagram Diagram
        {
            get
            {
                return this.diagram;
            }
        }

        public DiagramView DiagramView
        {
            get
            {
                // The window is looked up anew on every access, so this becomes null whenever no
                // open window shows the diagram.
                if (this.DiagramWindow == null)
                {
                    return null;
                }
                return this.DiagramWindow.diagramView;
            }
        }

        /// <summary>
        /// The window that shows the diagram now (a tab closed and reopened is a new window); null
        /// when no open window shows it.
        /// </summary>
        public DiagramWindow DiagramWindow
        {
            // Matches by reference to this diagram and takes the first match.
            get { return WindowManager.CurrentInstance.DiagramWindows.FirstOrDefault(dw => dw.Diagram == diagram); }
        }

        /// <summary>
        /// Gets whether the structure is enabled (i.e., it shall be rendered
        /// or not).
        /// </summary>
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                // The parent recomputes its enabled state before this object raises its own change
                // notification.
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    if (this.parentViewModel != null)
                    {
                        this.parentViewModel.UpdateIsEnabledProperties();
                    }
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        private void saveValueSettings()
        {
            // The eight values are copied so restoreValueSettings can write them back after
            // rendering has changed the flags.
            if (this.Diagram != null)
            {
                this.savedUseXAutoMinValue = this.Diagram.UseXAutoMinValue;
                this.savedUseXAutoMaxValue = this.Diagram.UseXAutoMaxValue;
                this.savedUseYAutoMinValue = this.Diagram.UseYAutoMinValue;
                this.savedUseYAutoMaxValue = this.Diagram.UseYAutoMaxValue;
                this.savedXMinValue = this.Diagram.XMinValue;
                this.savedXMaxValue = this.Diagram.XMaxValue;
                this.savedYMinValue = this.Diagram.YMinValue;
                this.savedYMaxValue = this.Diagram.YMaxValue;
            }
        }

        private void restoreValueSettings()
        {
            if (this.Diagram != null)
            {
                this.Diagram.UseXAutoMinValue = this.savedUseXAutoMinValue;
                this.Diagram.UseXAutoMaxValue = this.savedUseXAutoMaxValue;
                this.Diagram.UseYAutoMinValue = this.savedUseYAutoMinValue;
                this.Diagram.UseYAutoMaxValue = this.savedUseYAutoMaxValue;
                this.Diagram.XMinValue = this.savedXMinValue;
                this.Diagram.XMaxValue = this.savedXMaxValue;
                this.Diagram.YMinValue = this.savedYMinValue;
                this.Diagram.YMaxValue = this.savedYMaxValue;
            }
        }

        private void clearScreenShots()
        {
            foreach (var bitmap in this.screenShots.Select(b => b.Value))
            {
                bitmap.Dispose();
            }

            this.screenShots.Clear();
        }

        public void PrepareToRender(DiagramDisplayType displayType)
        {
            // The out arguments write the pane and tab straight into the fields that
            // RestoreDiagramSettings later uses to reattach the window.
            this.isShownAsFloating = WindowManager.CurrentInstance.PrepareDiagramWindowToRender(this.DiagramWindow, true, out this.belongsToPane, out this.belongsToTab);
            this.saveValueSettings();
            // For these two display types, the four auto-range flags are switched off so the axis
            // limits are not recomputed for each step's screenshot. The saved values bring the
            // flags back afterwards.
            if (displayType == DiagramDisplayType.Growing || displayType == DiagramDisplayType.MovingPoint)
            {
                this.diagram.UseXAutoMinValue = false;
                this.diagram.UseXAutoMaxValue = false;
                this.diagram.UseYAutoMinValue = false;
                this.diagram.UseYAutoMaxValue = false;
            }

            // The current border flag is remembered before it is forced on, so the restore step
            // can return it to its previous value.
            this.wasDrawnBorder = this.DiagramView.DrawBorderArroundWindow;
            this.DiagramView.DrawBorderArroundWindow = true;
        }

        public void TakeScreenShotsUpToActiveStep(IEnumerable<AnalysisStep> steps, int width, int height)
        {
            // Disposes the previous bitmaps first, so taking screenshots again does not keep the
            // old set alive.
            this.clearScreenShots();
            foreach (var step in steps)
            {
                // Only steps up to the initial active step are captured. With an initial active
                // step of 3 and steps 1 to 5, bitmaps are taken for steps 1, 2 and 3 only.
                if (step.Number <= this.parentViewModel.InitialActiveStep.Number)
                {
                    this.DiagramWindow.Diagram.HighlightedPoint = ReportCreatorViewModel.GetIndexOfHighlightedPoint(step, this.DiagramWindow.Diagram.MonitorType);
                    var screenShot = this.DiagramView.TakeScreenShot(width, height);
                    this.ScreenShots[step.Number] = screenShot;
                }
            }
            // Clears the highlight so the diagram does not keep the last step's point.
            this.DiagramWindow.Diagram.HighlightedPoint = null;
        }

        public void RestoreDiagramSettings(AnalysisStep initialActiveStep)
        {
            // Reattaches the window only when PrepareToRender reported it as floating, using the
            // pane and tab that call recorded.
            if (this.isShownAsFloating)
            {
                WindowManager.CurrentInstance.AttachDiagramWindowToPane(this.DiagramWindow, this.belongsToPane, this.belongsToTab);
            }

            this.Diagram.HighlightedPoint = null;
            this.DiagramView.DrawBorderArroundWindow = this.wasDrawnBorder;
            // The view is returned to the given step, and the axis values saved by PrepareToRender
            // are written back last.
            this.DiagramView.ActiveStep = initialActiveStep;

            this.restoreValueSettings();
        }
    }
}
