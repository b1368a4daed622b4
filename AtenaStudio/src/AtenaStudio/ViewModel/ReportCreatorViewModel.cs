/*
 * Builds an RTF report from a set of analysis steps, with an optional semicolon-separated CSV of
 * 1D force and moment evolutions. The sources are the open structure and diagram windows and
 * output commands run against each step's model. Every setting lives twice: as an instance
 * property bound to the dialog, and as a static default. initProperties copies the defaults into
 * each new instance, saveStaticProperties copies them back on OK, and DeserializeFrom and
 * Serialize move them between the defaults and the project file. A run captures top images and
 * input-parameter tables on the UI thread. A BackgroundWorker then sends each step's rendering and
 * output commands back to the dispatcher and passes finished step blocks to ProgressChanged, and
 * RunWorkerCompleted restores the windows, writes the files and disposes the displays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.ViewModel;
using AtenaStudio.Utils;
using Elistia.DotNetRtfWriter;
using Microsoft.Win32;
using RennoVex;

namespace AtenaStudio.ViewModel
{

    /// <summary>
    /// Extends DialogViewModel and overrides its OKCanExecute and OKExecute. One instance serves
    /// one opening of the dialog. Everything that must survive to the next opening, or into the
    /// project file, is kept in the static default field declared beside each property.
    /// </summary>
    public class ReportCreatorViewModel : DialogViewModel
    {
        /// <summary>
        /// Steps to report, in the order the worker processes them. Their count is the divisor of
        /// the progress percentage, and each step whose block comes back gets its own page in the
        /// RTF.
        /// </summary>
        private AnalysisStep[] stepsToReport;
        /// <summary>
        /// Windows whose post-process color scales and view-center flag are saved and overridden
        /// for a run, then restored in RunWorkerCompleted. OKExecute also redraws them after
        /// reactivating the initial step. The report's display lists are built from WindowManager's
        /// windows instead, so these two sets are not linked here.
        /// </summary>
        private StructureWindow[] structureWindows;
        /// <summary>
        /// The step that was active when the dialog opened. A run deactivates it and runs the
        /// input-parameter commands against its model cache. It also decides which steps get
        /// diagram screenshots before the run and which during it, and ActivateInitialStep makes it
        /// active again at the end.
        /// </summary>
        private AnalysisStep initialActiveStep;
        /// <summary>
        /// Hidden data-request model used only as a lookup by getOutputCommand. Every lookup
        /// changes its selected location and leaves it changed, so its selection carries no meaning
        /// between calls.
        /// </summary>
        private DataRequestViewModel inputDataRequestVM;

        /// <summary>
        /// Captures the initial step, builds the commands, loads the saved report settings into the
        /// static defaults once, and then copies those defaults into this instance.
        /// Analysis.Current must be set here, because its active step and parent project are read
        /// without null checks.
        /// </summary>
        public ReportCreatorViewModel(AnalysisStep[] stepsToAnimate, StructureWindow[] structureWindows, Dispatcher dispatcher)
        {
            this.stepsToReport = stepsToAnimate;
            // The worker sends each step's screenshots and output commands to this dispatcher with
            // Invoke. It therefore has to be the dispatcher of the thread that owns the structure
            // and diagram views being captured.
            this.dispatcher = dispatcher;
            this.structureWindows = structureWindows;
            this.initialActiveStep = Analysis.Current.ActiveStep;

            this.allInputParametersCommand = new RelayCommand(allInputParametersExecute);
            this.noneInputParametersCommand = new RelayCommand(noneInputParametersExecute);
            // The same command starts and cancels a report. Its Title begins with the start text,
            // and the WorkInProgress setter swaps in the cancel text while the worker runs.
            this.startCancelReportCommand = new RichCommand(startCancelReportExecute, startCancelReportCanExecute) { Title = CreateReportString };
            this.showReportCommand = new RelayCommand(showReportExecute, showReportCanExecute);
            this.browseForOutputFileCommand = new RelayCommand(browseForOutputFileExecute);
            this.addOutputDataCommand = new RelayCommand(addOutputDataItemExecute);
            this.removeOutputDataCommand = new RelayCommand(removeOutputDataItemExecute, removeOutputDataItemCanExecute);
            this.browseEvolution1dPathCommand = new RelayCommand(browseEvolution1dPathExecute);
            this.showEvolution1dCommand = new RelayCommand(showEvolution1dExecute, showEvolution1dCanExecute);

            this.inputDataRequestVM = new DataRequestViewModel() { ShowConfirmationDialog = false, IsCheckedCSVFormat = true };

            // Report settings are loaded from the project only once per process. Later dialogs
            // start from the static defaults, which OKExecute updates.
            if (!wasDeserialized)
            {
                // The callback forwards the stored settings element to DeserializeFrom together
                // with this instance. DeserializeFrom fills only static fields and passes this
                // instance as the owner of the output items and diagram displays it creates.
                Analysis.Current.ParentProject.LoadReportSettings((element, viewModel) => DeserializeFrom(element, viewModel), this);
                wasDeserialized = true;
            }

            // Runs after the optional load, so the instance starts from the freshly loaded
            // defaults and from display lists checked against the windows open now.
            initProperties();
        }

        #region Properties

        /// <summary>
        /// OK stays disabled for the whole run. WorkInProgress raises no change notification for
        /// this member, so the OK button refreshes through command requery, which
        /// RunWorkerCompleted forces at its end.
        /// </summary>
        protected override bool OKCanExecute { get => !WorkInProgress; }

        /// <summary>
        /// Read-only access to the step captured in the constructor. It does not follow later
        /// changes of Analysis.Current.ActiveStep.
        /// </summary>
        public AnalysisStep InitialActiveStep { get => this.initialActiveStep; }

        private int progressValue;
        /// <summary>
        /// Percentage shown by the progress bar, from 0 to 100. ProgressChanged sets it on the UI
        /// thread from the worker's reports, and because of the equality check a repeated value
        /// raises no notification.
        /// </summary>
        public int ProgressValue
        {
            get => this.progressValue;
            set
            {
                if (this.progressValue != value)
                {
                    this.progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        private bool workInProgress;
        /// <summary>
        /// True from just before the worker starts until RunWorkerCompleted clears it. It drives
        /// the start/cancel title, the OK button, the output-data editor and the CanExecute of the
        /// show commands.
        /// </summary>
        public bool WorkInProgress
        {
            get => this.workInProgress;
            set
            {
                if (this.workInProgress != value)
                {
                    this.workInProgress = value;

                    if (this.workInProgress)
                        this.startCancelReportCommand.Title = CancelReportString;
                    else
                        this.startCancelReportCommand.Title = CreateReportString;

                    OnPropertyChanged("WorkInProgress");
                    // IsEnabledDataRequestVM is computed from this flag, so its change is raised
                    // here by hand.
                    OnPropertyChanged("IsEnabledDataRequestVM");
                }
            }
        }

        private string outputFilename;
        /// <summary>
        /// Full path of the RTF report. The 1D evolution CSV is written into this file's folder, so
        /// changing the report path also moves the CSV.
        /// </summary>
        public string OutputFilename
        {
            get => this.outputFilename;
            set
            {
                if (this.outputFilename != value)
                {
                    this.outputFilename = value;
                    OnPropertyChanged("OutputFilename");
                }
            }
        }

        /// <summary>
        /// A new worker replaces this one on every run, so CancelProcess always addresses the
        /// latest run. It is null until the first run.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        private Dispatcher dispatcher;
        /// <summary>
        /// Created by a click on the start/cancel command. It is disposed by the first progress
        /// report or by the completion handler, whichever comes first.
        /// </summary>
        private WaitCursor waitCursor;

        private Visibility reportProgressVisibility;
        /// <summary>
        /// Collapsed when the dialog opens and set to Visible when a run starts. Nothing in this
        /// class collapses it again, so the progress bar stays visible after a run.
        /// </summary>
        public Visibility ReportProgressVisibility
        {
            get => this.reportProgressVisibility;
            set
            {
                if (this.reportProgressVisibility != value)
                {
                    this.reportProgressVisibility = value;
                    OnPropertyChanged("ReportProgressVisibility");
                }
            }
        }

        private Visibility showEvolution1dVisibility;
        /// <summary>
        /// Becomes Visible only when a run starts with both 1D evolution and CSV output switched
        /// on.
        /// </summary>
        public Visibility ShowEvolution1dVisibility
        {
            get => showEvolution1dVisibility;
            set
            {
                if(showEvolution1dVisibility != value)
                {
                    showEvolution1dVisibility = value;
                    OnPropertyChanged(nameof(ShowEvolution1dVisibility));
                }
            }
        }

        /// <summary>
        /// True when at least one step diagram display is enabled. This class raises its change
        /// only from UpdateIsEnabledProperties.
        /// </summary>
        public bool IsEnabledStepDisplayType
        {
            get => this.AvailableStepDiagramDisplays.Count(d => d.IsEnabled) > 0;
        }

        /// <summary>
        /// Same test as above, applied to the top diagram displays.
        /// </summary>
        public bool IsEnabledTopDisplayType
        {
            get => this.AvailableTopDiagramDisplays.Count(d => d.IsEnabled) > 0;
        }

        /// <summary>
        /// Only the step list is tested. When initDefaultCollections rebuilds the lists, it fills
        /// the top and step lists from the same diagrams.
        /// </summary>
        public Visibility DiagramDisplaysVisibility
        {
            get
            {
                if (this.AvailableStepDiagramDisplays == null || this.AvailableStepDiagramDisplays.Count() <= 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility StructureDisplaysVisibility
        {
            get
            {
                if (this.AvailableStepStructureDisplays == null || this.AvailableStepStructureDisplays.Count() <= 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapsed when initDefaultCollections found no structure window that has cut-plane 1D
        /// evolutions.
        /// </summary>
        public Visibility Evolution1dStructureDisplaysVisibility
        {
            get
            {
                if (this.AvailableEvolution1dStructureDefinitions == null || this.AvailableEvolution1dStructureDefinitions.Count() <= 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// The image options are shown when either diagrams or structures are available to capture.
        /// </summary>
        public Visibility WriteImagesVisibility
        {
            get
            {
                if (this.DiagramDisplaysVisibility != Visibility.Collapsed || this.StructureDisplaysVisibility != Visibility.Collapsed)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The editor for the selected output item is usable only when an item is selected, that
        /// item is enabled, and no run is in progress.
        /// </summary>
        public bool IsEnabledDataRequestVM
        {
            get => this.SelectedOutputItem != null && this.SelectedOutputItem.IsEnabled && !this.WorkInProgress;
        }

        #region Input data
        /// <summary>
        /// Like every static default here, this outlives the dialog instance. initProperties copies
        /// it in, saveStaticProperties copies it back on OK, Serialize writes it and
        /// DeserializeFrom reads it. Null means nothing was entered, and then no attribute is
        /// written for it.
        /// </summary>
        private static string defaultCompanyName = null;
        private string companyName;
        /// <summary>
        /// Shown at the left of the page header in writeReport. Its length also decides how many
        /// tabs pad the header before the title.
        /// </summary>
        public string CompanyName
        {
            get => this.companyName;
            set
            {
                if (this.companyName != value)
                {
                    this.companyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }

        private static string defaultAnalysisNote = null;
        private string analysisNote;
        /// <summary>
        /// When not null, it becomes an extra 16-point cover line below the project name.
        /// </summary>
        public string AnalysisNote
        {
            get => this.analysisNote;
            set
            {
                if (this.analysisNote != value)
                {
                    this.analysisNote = value;
                    OnPropertyChanged("AnalysisNote");
                }
            }
        }

        private RelayCommand allInputParametersCommand;
        public ICommand AllInputParametersCommand { get => this.allInputParametersCommand; }

        private RelayCommand noneInputParametersCommand;
        public ICommand NoneInputParametersCommand { get => this.noneInputParametersCommand; }

        /// <summary>
        /// Master switch for the input-parameter page. When it is off, createReportFromSteps runs
        /// no input commands and writeReport leaves the page out, whatever the eight section flags
        /// say.
        /// </summary>
        private static bool defaultWriteInputParameters = true;
        private bool writeInputParameters;
        public bool WriteInputParameters
        {
            get => this.writeInputParameters;
            set
            {
                if (this.writeInputParameters != value)
                {
                    this.writeInputParameters = value;
                    OnPropertyChanged("WriteInputParameters");
                }
            }
        }

        /// <summary>
        /// When off, no output commands run per step. If step images and 1D evolutions are off as
        /// well, the worker has nothing to gather and ends at once.
        /// </summary>
        private static bool defaultWriteOutputData = true;
        private bool writeOutputData;
        public bool WriteOutputData
        {
            get => this.writeOutputData;
            set
            {
                if (this.writeOutputData != value)
                {
                    this.writeOutputData = value;
                    OnPropertyChanged("WriteOutputData");
                }
            }
        }

        private static bool defaultWriteFeModelCharacteristics = true;
        private bool writeFeModelCharacteristics;
        public bool WriteFeModelCharacteristics
        {
            get => this.writeFeModelCharacteristics;
            set
            {
                if (this.writeFeModelCharacteristics != value)
                {
                    this.writeFeModelCharacteristics = value;
                    OnPropertyChanged("WriteFeModelCharacteristics");
                }
            }
        }
        /// <summary>
        /// Recomputed through getOutputCommand on every read, which reselects the hidden model's
        /// location and data type each time. Null means this analysis offers no such data: the
        /// option is hidden and the section is left out.
        /// </summary>
        public string WriteFeModelCharacteristicsOutputCommand { get => this.getOutputCommand("GLOBAL", "FEMODEL_CHARACTERISTICS"); }
        /// <summary>
        /// Collapsed whenever the command above is null. Every section visibility below follows the
        /// same rule.
        /// </summary>
        public Visibility WriteFeModelCharacteristicsVisibility
        {
            get
            {
                if (this.WriteFeModelCharacteristicsOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteEigenValuesCharacteristics = true;
        private bool writeEigenValuesCharacteristics;
        public bool WriteEigenValuesCharacteristics
        {
            get => this.writeEigenValuesCharacteristics;
            set
            {
                if (this.writeEigenValuesCharacteristics != value)
                {
                    this.writeEigenValuesCharacteristics = value;
                    OnPropertyChanged("WriteEigenValuesCharacteristics");
                }
            }
        }
        /// <summary>
        /// Looked up under the GLOBAL location, like every section except materials.
        /// </summary>
        public string WriteEigenValuesCharacteristicsOutputCommand { get => this.getOutputCommand("GLOBAL", "EIGENVALUES_CHARACTERISTICS"); }
        public Visibility WriteEigenValuesCharacteristicsVisibility
        {
            get
            {
                if (this.WriteEigenValuesCharacteristicsOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteSolutionCharacteristics = true;
        private bool writeSolutionCharacteristics;
        public bool WriteSolutionCharacteristics
        {
            get => this.writeSolutionCharacteristics;
            set
            {
                if (this.writeSolutionCharacteristics != value)
                {
                    this.writeSolutionCharacteristics = value;
                    OnPropertyChanged("WriteSolutionCharacteristics");
                }
            }
        }
        /// <summary>
        /// When its flag is on, createReportFromSteps reads this property twice, once to test for
        /// null and once to add the section pair.
        /// </summary>
        public string WriteSolutionCharacteristicsOutputCommand { get => this.getOutputCommand("GLOBAL", "SOLUTION_CHARACTERISTICS"); }
        public Visibility WriteSolutionCharacteristicsVisibility
        {
            get
            {
                if (this.WriteSolutionCharacteristicsOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteMaterials = true;
        private bool writeMaterials;
        public bool WriteMaterials
        {
            get => this.writeMaterials;
            set
            {
                if (this.writeMaterials != value)
                {
                    this.writeMaterials = value;
                    OnPropertyChanged("WriteMaterials");
                }
            }
        }
        /// <summary>
        /// The only section looked up under the MATERIALS location. Its table title in the report
        /// is Material.
        /// </summary>
        public string WriteMaterialsOutputCommand { get => this.getOutputCommand("MATERIALS", "MATERIAL"); }
        public Visibility WriteMaterialsVisibility
        {
            get
            {
                if (this.WriteMaterialsOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteConvergenceCriteria = true;
        private bool writeConvergenceCriteria;
        public bool WriteConvergenceCriteria
        {
            get => this.writeConvergenceCriteria;
            set
            {
                if (this.writeConvergenceCriteria != value)
                {
                    this.writeConvergenceCriteria = value;
                    OnPropertyChanged("WriteConvergenceCriteria");
                }
            }
        }
        public string WriteConvergenceCriteriaOutputCommand { get => this.getOutputCommand("GLOBAL", "CONVERGENCE_CRITERIA"); }
        public Visibility WriteConvergenceCriteriaVisibility
        {
            get
            {
                if (this.WriteConvergenceCriteriaOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteArcLengthParams = true;
        private bool writeArcLengthParams;
        public bool WriteArcLengthParams
        {
            get => this.writeArcLengthParams;
            set
            {
                if (this.writeArcLengthParams != value)
                {
                    this.writeArcLengthParams = value;
                    OnPropertyChanged("WriteArcLengthParams");
                }
            }
        }
        public string WriteArcLengthParamsOutputCommand { get => this.getOutputCommand("GLOBAL", "ARC_LENGTH_PARAMS"); }
        public Visibility WriteArcLengthParamsVisibility
        {
            get
            {
                if (this.WriteArcLengthParamsOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteFatigueData = true;
        private bool writeFatigueData;
        public bool WriteFatigueData
        {
            get => this.writeFatigueData;
            set
            {
                if (this.writeFatigueData != value)
                {
                    this.writeFatigueData = value;
                    OnPropertyChanged("WriteFatigueData");
                }
            }
        }
        /// <summary>
        /// Fatigue data is the sixth section in the report order, after line search parameters and
        /// before materials.
        /// </summary>
        public string WriteFatigueDataOutputCommand { get => this.getOutputCommand("GLOBAL", "FATIGUE_DATA"); }
        public Visibility WriteFatigueDataVisibility
        {
            get
            {
                if (this.WriteFatigueDataOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private static bool defaultWriteLineSearchParams = true;
        private bool writeLineSearchParams;
        public bool WriteLineSearchParams
        {
            get => this.writeLineSearchParams;
            set
            {
                if (this.writeLineSearchParams != value)
                {
                    this.writeLineSearchParams = value;
                    OnPropertyChanged("WriteLineSearchParams");
                }
            }
        }
        /// <summary>
        /// Line search parameters come fifth in the report, after arc length parameters.
        /// </summary>
        public string WriteLineSearchParamsOutputCommand { get => this.getOutputCommand("GLOBAL", "LINE_SEARCH_PARAMS"); }
        public Visibility WriteLineSearchParamsVisibility
        {
            get
            {
                if (this.WriteLineSearchParamsOutputCommand == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }


        private RelayCommand addOutputDataCommand;
        private RelayCommand removeOutputDataCommand;

        /// <summary>
        /// The list edited in the dialog. At report time every enabled item gets an entry in each
        /// step block, but only items with a non-empty output command produce tables.
        /// </summary>
        public ObservableCollection<ReportOutputDataItem> AvailableOutputItems { get; private set; }
        /// <summary>
        /// Null until first use, when initDefaultCollections seeds one item and selects it.
        /// DeserializeFrom replaces it with the items stored in the project, and
        /// saveStaticProperties replaces it with the dialog's list on OK.
        /// </summary>
        private static List<ReportOutputDataItem> defaultOutputItems = null;
        private static ReportOutputDataItem defaultSelectedOutputItem = null;
        private ReportOutputDataItem selectedOutputItem;
        public ReportOutputDataItem SelectedOutputItem
        {
            get => this.selectedOutputItem;
            set
            {
                if (this.selectedOutputItem != value)
                {
                    this.selectedOutputItem = value;

                    // The newly selected item refreshes its data-request model before the change
                    // is announced.
                    if (this.selectedOutputItem != null)
                        this.selectedOutputItem.UpdateDataRequestVM();

                    OnPropertyChanged("IsEnabledDataRequestVM");
                    OnPropertyChanged("SelectedOutputItem");

                }
            }
        }

        public ICommand AddOutputDataCommand { get => this.addOutputDataCommand; }
        public ICommand RemoveOutputDataCommand { get => this.removeOutputDataCommand; }

        #endregion  //Input data

        #region Structure data
        /// <summary>
        /// Selected structure whose cut-plane evolutions are listed for editing. The enabled flags
        /// live on the definitions themselves, so this selection does not limit what a run writes.
        /// </summary>
        private StructureEvolutions1dDefinition selectedEvolution1dStructureDisplay = null;
        public ObservableCollection<StructureEvolutions1dDefinition> AvailableEvolution1dStructureDefinitions { get; private set; }
        /// <summary>
        /// Shared by reference with every instance's collection, so enabled flags set on
        /// definitions carry over to the next dialog. Unlike the display lists, Serialize does not
        /// write it.
        /// </summary>
        private static List<StructureEvolutions1dDefinition> defaultEvolution1dStructureDefinitions = null;
        public StructureEvolutions1dDefinition SelectedEvolution1dStructureDefinition
        {
            get => this.selectedEvolution1dStructureDisplay;
            set
            {
                if (this.selectedEvolution1dStructureDisplay != value)
                {
                    this.selectedEvolution1dStructureDisplay = value;
                    this.AvailableEvolution1dDefinitions = this.selectedEvolution1dStructureDisplay.AvailableEvolution1dDefinitions;
                    OnPropertyChanged("AvailableEvolution1dDefinitions");
                    OnPropertyChanged("IsCutsEnabled");
                    OnPropertyChanged("SelectedEvolution1dStructureDefinition");
                }
            }
        }
        /// <summary>
        /// Replaced as a whole when the selected structure changes. IsCutsEnabled is derived from
        /// it.
        /// </summary>
        public ObservableCollection<Evolution1dDefinition> AvailableEvolution1dDefinitions { get; private set; }
        public bool IsCutsEnabled 
        {
            get => this.AvailableEvolution1dDefinitions != null && this.AvailableEvolution1dDefinitions.Count > 0;
        }


        #endregion Structure data


        #region Intro section
        /// <summary>
        /// Top images are off by default, unlike the input-parameter and output-data sections.
        /// </summary>
        private static bool defaultWriteTopImages = false;
        private bool writeTopImages;
        public bool WriteTopImages
        {
            get => this.writeTopImages;
            set
            {
                if (this.writeTopImages != value)
                {
                    this.writeTopImages = value;
                    OnPropertyChanged("WriteTopImages");
                }
            }
        }

        /// <summary>
        /// Height applied to every top image. The width applies only when auto width is off, and
        /// both values go to the RTF image unchanged.
        /// </summary>
        private static int defaultTopImageHeight = 400;
        private int topImageHeight;
        public int TopImageHeight
        {
            get => this.topImageHeight;
            set
            {
                if (this.topImageHeight != value)
                {
                    this.topImageHeight = value;
                    OnPropertyChanged("TopImageHeight");
                }
            }
        }

        /// <summary>
        /// With auto width on, writeReport keeps the aspect ratio and sets only the height, and
        /// Serialize writes IsAutoImageWidth instead of ImageWidth.
        /// </summary>
        private static bool defaultIsAutoTopImageWidth = true;
        private bool isAutoTopImageWidth;
        public bool IsAutoTopImageWidth
        {
            get => this.isAutoTopImageWidth;
            set
            {
                if (this.isAutoTopImageWidth != value)
                {
                    this.isAutoTopImageWidth = value;
                    OnPropertyChanged("IsAutoTopImageWidth");
                }
            }
        }

        private static int defaultTopImageWidth = 600;
        private int topImageWidth;
        public int TopImageWidth
        {
            get => this.topImageWidth;
            set
            {
                if (this.topImageWidth != value)
                {
                    this.topImageWidth = value;
                    OnPropertyChanged("TopImageWidth");
                }
            }
        }

        /// <summary>
        /// Each dialog gets a new collection, but it holds the same display objects as the static
        /// list. Toggling a display's IsEnabled therefore changes the stored default at once, with
        /// or without OK.
        /// </summary>
        public ObservableCollection<ReportStructureDisplay> AvailableTopStructureDisplays { get; private set; }
        private static List<ReportStructureDisplay> defaultTopStructureDisplays = null;

        public ObservableCollection<ReportDiagramDisplay> AvailableTopDiagramDisplays { get; private set; }
        private static List<ReportDiagramDisplay> defaultTopDiagramDisplays = null;

        /// <summary>
        /// Starts as Growing, but initDefaultCollections sets it to MovingPoint whenever it
        /// rebuilds the diagram lists. It can also be read from the project.
        /// </summary>
        private static DiagramDisplayType defaultSelectedTopDiagramDisplayType = DiagramDisplayType.Growing;
        private DiagramDisplayType selectedTopDiagramDisplayType;
        public DiagramDisplayType SelectedTopDiagramDisplayType
        {
            get => this.selectedTopDiagramDisplayType;
            set
            {
                if (this.selectedTopDiagramDisplayType != value)
                {
                    this.selectedTopDiagramDisplayType = value;
                    OnPropertyChanged("SelectedTopDiagramDisplayType");
                }
            }
        }

        #endregion

        #region Step section
        /// <summary>
        /// Step images are off by default. They are one of the three reasons for the worker to
        /// visit each step, together with output data and 1D evolutions.
        /// </summary>
        private static bool defaultWriteStepImages = false;
        private bool writeStepImages;
        public bool WriteStepImages
        {
            get => this.writeStepImages;
            set
            {
                if (this.writeStepImages != value)
                {
                    this.writeStepImages = value;
                    OnPropertyChanged("WriteStepImages");
                }
            }
        }

        /// <summary>
        /// The default step image is 300 wide by 200 high, half the default top image size of 600
        /// by 400.
        /// </summary>
        private static int defaultStepImageHeight = 200;
        private int stepImageHeight;
        public int StepImageHeight
        {
            get => this.stepImageHeight;
            set
            {
                if (this.stepImageHeight != value)
                {
                    this.stepImageHeight = value;
                    OnPropertyChanged("StepImageHeight");
                }
            }
        }

        private static int defaultStepImageWidth = 300;
        private int stepImageWidth;
        public int StepImageWidth
        {
            get => this.stepImageWidth;
            set
            {
                if (this.stepImageWidth != value)
                {
                    this.stepImageWidth = value;
                    OnPropertyChanged("StepImageWidth");
                }
            }
        }

        private static bool defaultIsAutoStepImageWidth = true;
        private bool isAutoStepImageWidth;
        public bool IsAutoStepImageWidth
        {
            get => this.isAutoStepImageWidth;
            set
            {
                if (this.isAutoStepImageWidth != value)
                {
                    this.isAutoStepImageWidth = value;
                    OnPropertyChanged("IsAutoStepImageWidth");
                }
            }
        }

        /// <summary>
        /// Structure displays for step images. Each display's per-step screenshots are stored in
        /// its ScreenShots dictionary, keyed by step number.
        /// </summary>
        public ObservableCollection<ReportStructureDisplay> AvailableStepStructureDisplays { get; private set; }
        private static List<ReportStructureDisplay> defaultStepStructureDisplays = null;

        public ObservableCollection<ReportDiagramDisplay> AvailableStepDiagramDisplays { get; private set; }
        private static List<ReportDiagramDisplay> defaultStepDiagramDisplays = null;

        /// <summary>
        /// Every value of DiagramDisplayType, offered to both the top and the step display type
        /// pickers.
        /// </summary>
        public DiagramDisplayType[] AvailableDiagramDisplayTypes { get; private set; }
        private static DiagramDisplayType defaultSelectedStepDiagramDisplayType = DiagramDisplayType.Growing;
        private DiagramDisplayType selectedStepDiagramDisplayType;
        public DiagramDisplayType SelectedStepDiagramDisplayType
        {
            get => this.selectedStepDiagramDisplayType;
            set
            {
                if (this.selectedStepDiagramDisplayType != value)
                {
                    this.selectedStepDiagramDisplayType = value;
                    OnPropertyChanged("SelectedStepDiagramDisplayType");
                }
            }
        }

        /// <summary>
        /// Master switch for 1D evolutions of forces and moments. WriteEvolution1dToReport and
        /// WriteEvolution1dToCSV are consulted only while it is on.
        /// </summary>
        private static bool defaultWriteEvolution1d = false;
        private bool writeEvolution1d;
        public bool WriteEvolution1d
        {
            get => writeEvolution1d; 
            set
            {
                if(writeEvolution1d != value)
                {
                    writeEvolution1d = value;
                    OnPropertyChanged(nameof(WriteEvolution1d));
                }
            }
        }

        /// <summary>
        /// Adds one seven-column table per collected evolution to each step page.
        /// </summary>
        private static bool defaultWriteEvolution1dToReport = true;
        private bool writeEvolution1dToReport;
        public bool WriteEvolution1dToReport
        {
            get => writeEvolution1dToReport;
            set
            {
                if(writeEvolution1dToReport != value)
                {
                    writeEvolution1dToReport = value;
                    OnPropertyChanged(nameof(WriteEvolution1dToReport));
                }
            }
        }

        /// <summary>
        /// When on, writeEvolution1dToFile writes one CSV line per processed step after the report
        /// is saved.
        /// </summary>
        private static bool defaultWriteEvolution1dToCSV = false;
        private bool writeEvolution1dToCSV;
        public bool WriteEvolution1dToCSV
        {
            get => writeEvolution1dToCSV;
            set
            {
                if(writeEvolution1dToCSV != value)
                {
                    writeEvolution1dToCSV = value;
                    OnPropertyChanged(nameof(WriteEvolution1dToCSV));
                }
            }
        }

        /// <summary>
        /// Holds only a file name. The folder always comes from OutputFilename through
        /// Evolution1dFullPath.
        /// </summary>
        private string evolution1dFilename;
        public string Evolution1dFilename
        {
            get => evolution1dFilename;
            set
            {
                if(evolution1dFilename != value)
                {
                    evolution1dFilename = value;
                    OnPropertyChanged(nameof(Evolution1dFilename));
                }
            }
        }
        /// <summary>
        /// Create full path of the CSV file by combining the path of the output file (Report export) and the filename selected when browsing the path of csv file
        /// </summary>
        public string Evolution1dFullPath
        {
            // The CSV always lives in the folder of the RTF output, and only the file name is
            // configurable.
            get => Path.GetDirectoryName(OutputFilename) + "\\" + Evolution1dFilename;
        }

        private RelayCommand browseEvolution1dPathCommand;
        public RelayCommand BrowseEvolution1dPathCommand
        {
            get => browseEvolution1dPathCommand;
        }
        #endregion

        #endregion Properties
        #region Methods
        /// <summary>
        /// Resets this instance to the static defaults. initDefaultCollections must run first,
        /// because the collection copies below read lists it may rebuild, and it may also change
        /// the two default display types read further down.
        /// </summary>
        private void initProperties()
        {
            ProgressValue = 0;

            initDefaultCollections();

            AvailableDiagramDisplayTypes = HelperFunctions.GetValuesOfEnum<DiagramDisplayType>();

            // Every value is assigned through its setter, so each one raises its change
            // notification for the view.
            CompanyName = ReportCreatorViewModel.defaultCompanyName;
            AnalysisNote = ReportCreatorViewModel.defaultAnalysisNote;

            WriteInputParameters = ReportCreatorViewModel.defaultWriteInputParameters;
            WriteMaterials = ReportCreatorViewModel.defaultWriteMaterials;
            WriteArcLengthParams = ReportCreatorViewModel.defaultWriteArcLengthParams;
            WriteConvergenceCriteria = ReportCreatorViewModel.defaultWriteConvergenceCriteria;
            WriteEigenValuesCharacteristics = ReportCreatorViewModel.defaultWriteEigenValuesCharacteristics;
            WriteFatigueData = ReportCreatorViewModel.defaultWriteFatigueData;
            WriteFeModelCharacteristics = ReportCreatorViewModel.defaultWriteFeModelCharacteristics;
            WriteLineSearchParams = ReportCreatorViewModel.defaultWriteLineSearchParams;
            WriteSolutionCharacteristics = ReportCreatorViewModel.defaultWriteSolutionCharacteristics;
            WriteOutputData = ReportCreatorViewModel.defaultWriteOutputData;

            // A new collection over the shared default items. Adding or removing items affects
            // only this dialog until OK saves the list, but edits to an item itself are shared at
            // once.
            this.AvailableOutputItems = new ObservableCollection<ReportOutputDataItem>(ReportCreatorViewModel.defaultOutputItems);
            // Assigned after the collection exists, so the selected default is one of its members.
            this.SelectedOutputItem = ReportCreatorViewModel.defaultSelectedOutputItem;

            WriteTopImages = ReportCreatorViewModel.defaultWriteTopImages;
            TopImageWidth = ReportCreatorViewModel.defaultTopImageWidth;
            TopImageHeight = ReportCreatorViewModel.defaultTopImageHeight;
            IsAutoTopImageWidth = ReportCreatorViewModel.defaultIsAutoTopImageWidth;

            // The top collections are copies of the static lists. See
            // AvailableTopStructureDisplays for what is shared.
            AvailableTopDiagramDisplays = new ObservableCollection<ReportDiagramDisplay>(ReportCreatorViewModel.defaultTopDiagramDisplays);
            AvailableTopStructureDisplays = new ObservableCollection<ReportStructureDisplay>(ReportCreatorViewModel.defaultTopStructureDisplays);

            SelectedTopDiagramDisplayType = ReportCreatorViewModel.defaultSelectedTopDiagramDisplayType;

            //Selects the first available item in the combobox
            this.AvailableEvolution1dStructureDefinitions = new ObservableCollection<StructureEvolutions1dDefinition>(ReportCreatorViewModel.defaultEvolution1dStructureDefinitions);
            // Selecting a structure definition also sets AvailableEvolution1dDefinitions. With no
            // definitions this is null, and the setter then dereferences it.
            this.SelectedEvolution1dStructureDefinition = this.AvailableEvolution1dStructureDefinitions.FirstOrDefault();

            WriteStepImages = ReportCreatorViewModel.defaultWriteStepImages;
            StepImageWidth = ReportCreatorViewModel.defaultStepImageWidth;
            // Width is assigned before height here, matching the top-image block above.
            StepImageHeight = ReportCreatorViewModel.defaultStepImageHeight;
            IsAutoStepImageWidth = ReportCreatorViewModel.defaultIsAutoStepImageWidth;

            AvailableStepDiagramDisplays = new ObservableCollection<ReportDiagramDisplay>(ReportCreatorViewModel.defaultStepDiagramDisplays);
            AvailableStepStructureDisplays = new ObservableCollection<ReportStructureDisplay>(ReportCreatorViewModel.defaultStepStructureDisplays);

            SelectedStepDiagramDisplayType = ReportCreatorViewModel.defaultSelectedStepDiagramDisplayType;

            WriteEvolution1d = defaultWriteEvolution1d;
            WriteEvolution1dToReport = defaultWriteEvolution1dToReport;
            WriteEvolution1dToCSV = defaultWriteEvolution1dToCSV;

            ReportProgressVisibility = Visibility.Collapsed;
            ShowEvolution1dVisibility = Visibility.Collapsed;

            // Both file names are rebuilt from the current project on every opening, so a path
            // chosen with the browse commands is neither kept for the next dialog nor saved.
            var project = WindowManager.CurrentInstance.CurrentProject;
            if (project != null)
            {
                // For example, a project file named Model.prj gives Model.rtf in the project
                // folder and Model_ForcesMoments.csv as the evolution file name. Without a project
                // both stay null, and the start command is then disabled.
                OutputFilename = Path.Combine(project.ProjectDirectory, Path.ChangeExtension(project.ProjectFilename, ".rtf"));
                Evolution1dFilename = Path.GetFileNameWithoutExtension(project.ProjectFilename) + "_ForcesMoments.csv";
            }
        }

        /// <summary>
        /// Brings the static display lists in line with the windows open now. Each list is compared
        /// with the current windows by count and membership. A match keeps the list with its
        /// enabled flags, including those loaded from the project; a mismatch rebuilds it and loses
        /// them.
        /// </summary>
        private void initDefaultCollections()
        {
            // Defaults are rebuilt whenever the set of open diagrams changes. Rebuilding also
            // resets both display types to MovingPoint.
            IEnumerable<Diagram> availableDiagrams = WindowManager.CurrentInstance.DiagramWindows.Where(dw => dw.Diagram != null).Select(dw => dw.Diagram);
            // For example, stored displays for diagrams A and B while only A is open fail the
            // count test, and both lists are rebuilt for A alone. Only the step list is compared,
            // and the top list is rebuilt alongside it.
            if (
                ReportCreatorViewModel.defaultStepDiagramDisplays == null
                || ReportCreatorViewModel.defaultStepDiagramDisplays.Count != availableDiagrams.Count()
                || ReportCreatorViewModel.defaultStepDiagramDisplays.Any(
                    d => !availableDiagrams.Contains(d.Diagram)
                )
            )
            {
                ReportCreatorViewModel.defaultStepDiagramDisplays = new List<ReportDiagramDisplay>();
                ReportCreatorViewModel.defaultTopDiagramDisplays = new List<ReportDiagramDisplay>();
                foreach (var diagram in availableDiagrams)
                {
                    // The top and step lists get separate display objects for the same diagram, so
                    // each section can enable a diagram on its own.
                    ReportCreatorViewModel.defaultStepDiagramDisplays.Add(new ReportDiagramDisplay(diagram, this, false));
                    ReportCreatorViewModel.defaultTopDiagramDisplays.Add(new ReportDiagramDisplay(diagram, this, false));
                }

                ReportCreatorViewModel.defaultSelectedStepDiagramDisplayType = DiagramDisplayType.MovingPoint;
                ReportCreatorViewModel.defaultSelectedTopDiagramDisplayType = DiagramDisplayType.MovingPoint;
            }

            // Only windows with a structure view and a post-process object take part. The query is
            // lazy and is enumerated several times below.
            var availableStructures = WindowManager.CurrentInstance.StructureWindows.Where(sw => sw.structureView != null && sw.Scene.PostProcessObject != null);
            if (
                ReportCreatorViewModel.defaultStepStructureDisplays == null
                || ReportCreatorViewModel.defaultStepStructureDisplays.Count != availableStructures.Count()
                || ReportCreatorViewModel.defaultStepStructureDisplays.Any(
                    s => !availableStructures.Contains(s.StructureWindow)
                )
            )
            {
                ReportCreatorViewModel.defaultStepStructureDisplays = new List<ReportStructureDisplay>();
                ReportCreatorViewModel.defaultTopStructureDisplays = new List<ReportStructureDisplay>();
                foreach (var stucture in availableStructures)
                {
                    ReportCreatorViewModel.defaultStepStructureDisplays.Add(new ReportStructureDisplay(stucture));
                    ReportCreatorViewModel.defaultTopStructureDisplays.Add(new ReportStructureDisplay(stucture));
                }
            }

            // Only structures that currently have 1D cut-plane evolutions are offered.
            var evolution1dStructure = availableStructures.Where(s => s.Scene.PostProcessObject != null && s.Scene.PostProcessObject.GetCutPlanes1DEvolutions().Count > 0);
            // Stored definitions are kept only when the same windows are present with the same
            // cut-plane evolutions. Any difference regenerates them all and drops their enabled
            // state.
            bool generateNewDefaults = false;
            if (ReportCreatorViewModel.defaultEvolution1dStructureDefinitions == null)
                generateNewDefaults = true;
            else if (ReportCreatorViewModel.defaultEvolution1dStructureDefinitions.Count != evolution1dStructure.Count())
                generateNewDefaults = true;
            else
            {
                // The loop does not stop at the first mismatch. It only ever sets the flag, so one
                // difference anywhere is enough to regenerate.
                foreach (var ed in ReportCreatorViewModel.defaultEvolution1dStructureDefinitions)
                    if (!evolution1dStructure.Contains(ed.StructureWindow))
                        generateNewDefaults = true;
                    else
                    {
                        var available1DEvolutionDefinitions = ed.AvailableEvolution1dDefinitions;
                        // Each stored window's definitions are compared with its current cut-plane
                        // map. Both absent passes, and one absent fails. Otherwise the counts must
                        // match and every stored evolution must still be a value of the map.
                        Dictionary<RennoVex.PlanesGenerator, RennoVex.Planes1DEvolution> cutPlanes = ed.StructureWindow.Scene.PostProcessObject?.GetCutPlanes1DEvolutions();
                        if (cutPlanes == null && available1DEvolutionDefinitions != null || cutPlanes != null && available1DEvolutionDefinitions == null)
                        {
                            generateNewDefaults = true;
                        }
                        else if (available1DEvolutionDefinitions != null && cutPlanes != null)
                        {
                            if (available1DEvolutionDefinitions.Count != cutPlanes.Count)
                                generateNewDefaults = true;
                            else
                                foreach (var plane in available1DEvolutionDefinitions)
                                    if (!cutPlanes.ContainsValue(plane.Evolution1d))
                                        generateNewDefaults = true;
                        }
                    }
            }
            if (generateNewDefaults)
            {
                // Fresh definitions are created for every qualifying window, so enabled flags on
                // the old ones are lost.
                ReportCreatorViewModel.defaultEvolution1dStructureDefinitions = new List<StructureEvolutions1dDefinition>();
                foreach(var sw in evolution1dStructure)
                {
                    ReportCreatorViewModel.defaultEvolution1dStructureDefinitions.Add(new StructureEvolutions1dDefinition(sw));
                }
            }

            // At least one output item always exists on first use, and it is selected.
            if (ReportCreatorViewModel.defaultOutputItems == null)
            {
                ReportCreatorViewModel.defaultOutputItems = new List<ReportOutputDataItem>();
                ReportCreatorViewModel.defaultOutputItems.Add(new ReportOutputDataItem(null, this));
                ReportCreatorViewModel.defaultSelectedOutputItem = ReportCreatorViewModel.defaultOutputItems.First();
            }
        }

        /// <summary>
        /// Copies the instance's choices into the static defaults, and is called only from
        /// OKExecute. The display and evolution lists need no copy, because the instance
        /// collections hold the same objects as the static lists and their flag changes are already
        /// shared.
        /// </summary>
        private void saveStaticProperties()
        {
            ReportCreatorViewModel.defaultCompanyName = this.CompanyName;
            ReportCreatorViewModel.defaultAnalysisNote = this.AnalysisNote;

            ReportCreatorViewModel.defaultWriteInputParameters = this.WriteInputParameters;
            ReportCreatorViewModel.defaultWriteOutputData = this.WriteOutputData;

            // Only a shallow copy of the list is stored. The items themselves are shared with this
            // dialog instance.
            ReportCreatorViewModel.defaultOutputItems = new List<ReportOutputDataItem>(this.AvailableOutputItems);
            // The selected item is stored by reference, so Serialize can mark it by comparing
            // references.
            ReportCreatorViewModel.defaultSelectedOutputItem = this.SelectedOutputItem;

            ReportCreatorViewModel.defaultWriteTopImages = this.WriteTopImages;
            ReportCreatorViewModel.defaultTopImageWidth = this.TopImageWidth;
            ReportCreatorViewModel.defaultTopImageHeight = this.TopImageHeight;
            ReportCreatorViewModel.defaultIsAutoTopImageWidth = this.IsAutoTopImageWidth;
            ReportCreatorViewModel.defaultSelectedTopDiagramDisplayType = this.SelectedTopDiagramDisplayType;

            ReportCreatorViewModel.defaultWriteStepImages = this.WriteStepImages;
            ReportCreatorViewModel.defaultStepImageWidth = this.StepImageWidth;
            ReportCreatorViewModel.defaultStepImageHeight = this.StepImageHeight;
            ReportCreatorViewModel.defaultIsAutoStepImageWidth = this.IsAutoStepImageWidth;
            ReportCreatorViewModel.defaultSelectedStepDiagramDisplayType = this.SelectedStepDiagramDisplayType;

            defaultWriteEvolution1d = WriteEvolution1d;
            defaultWriteEvolution1dToReport = WriteEvolution1dToReport;
            defaultWriteEvolution1dToCSV = WriteEvolution1dToCSV;

            ReportCreatorViewModel.defaultWriteMaterials = this.WriteMaterials;
            ReportCreatorViewModel.defaultWriteArcLengthParams = this.WriteArcLengthParams;
            ReportCreatorViewModel.defaultWriteConvergenceCriteria = this.WriteConvergenceCriteria;
            ReportCreatorViewModel.defaultWriteEigenValuesCharacteristics = this.WriteEigenValuesCharacteristics;
            ReportCreatorViewModel.defaultWriteFatigueData = this.WriteFatigueData;
            ReportCreatorViewModel.defaultWriteFeModelCharacteristics = this.WriteFeModelCharacteristics;
            ReportCreatorViewModel.defaultWriteLineSearchParams = this.WriteLineSearchParams;
            ReportCreatorViewModel.defaultWriteSolutionCharacteristics = this.WriteSolutionCharacteristics;
        }

        private void setupCamera()
        {
            foreach (var sw in this.structureWindows)
            {
                if (sw.Scene.PostProcessObject != null)
                {
                    double winWidth = sw.structureView.SceneControl.Width;
                    double winHeight = sw.structureView.SceneControl.Height;

                    sw.Scene.PostProcessObject.ScrollView((int)winWidth, (int)(-winHeight), sw.structureView.SceneControl.Width, sw.structureView.SceneControl.Height);
                    sw.Scene.InvokeRedraw(false, false);
                }
            }
        }

        /// <summary>
        /// Queries the data-request model by temporarily selecting a data type and reading the
        /// command it builds. Returns null when the location or type is not available for this
        /// analysis. It also leaves SelectedDataLocation changed.
        /// </summary>
        private string getOutputCommand(string location, string dataType)
        {
            // For example, when MATERIALS is not among the available locations, the method returns
            // null at once. The Materials option is then hidden and that section is left out of
            // the report.
            if (!this.inputDataRequestVM.AvailableDataLocations.Contains(location))
                return null;

            this.inputDataRequestVM.SelectedDataLocation = location;
            DataTypeView dtv = this.inputDataRequestVM.FilteredDataTypes.FirstOrDefault(d => d.Name == dataType);
            if (dtv == null)
                return null;

            // The command is read while the type is selected. Unselecting right after leaves no
            // type selected for the next lookup.
            dtv.IsSelected = true;
            string cmd = this.inputDataRequestVM.OutputCommand;
            dtv.IsSelected = false;

            return cmd;
        }

        /// <summary>
        /// Prepares the run on the UI thread, starts a BackgroundWorker that walks the steps, and
        /// wires the completion handler that restores the windows and writes the files. The three
        /// handlers share state only through the local lists and lazy queries declared here, so
        /// anything they need must be set up before RunWorkerAsync.
        /// </summary>
        private void createReportFromSteps(AnalysisStep[] steps)
        {
            // These queries are lazy. They are evaluated again wherever they are enumerated,
            // including in RunWorkerCompleted, so they reflect the IsEnabled flags at that moment.
            var stepScenes = this.AvailableStepStructureDisplays.Where(d => d.IsEnabled && this.WriteStepImages).Select(d => d.StructureWindow.Scene);
            var topScenes = this.AvailableTopStructureDisplays.Where(d => d.IsEnabled && this.WriteTopImages).Select(d => d.StructureWindow.Scene);

            // The IsActive flags are captured before they are forced on. RunWorkerCompleted
            // restores them by position, which assumes stepScenes and topScenes enumerate in the
            // same order and count as they do here.
            var stepScenesActive = stepScenes.Select(s => s.IsActive).ToArray();
            var topScenesActive = topScenes.Select(s => s.IsActive).ToArray();

            // Scenes chosen for images are forced active before any screenshot is taken, including
            // the top structure captures below.
            foreach (var s in stepScenes)
                s.IsActive = true;
            foreach (var s in topScenes)
                s.IsActive = true;

            // Also lazy: RunWorkerCompleted enumerates it again, both to collect each
            // TopScreenShot for the report and to dispose the displays.
            var shownTopDiagramDisplays = this.AvailableTopDiagramDisplays.Where(d => d.IsEnabled && this.WriteTopImages);
            foreach (var display in shownTopDiagramDisplays)
            {
                // Each top diagram is prepared, adjusted for the display type and captured once at
                // its current size. It is then restored to its settings for the initial step.
                display.PrepareToRender(this.selectedTopDiagramDisplayType);

                var diagram = display.Diagram;
                // MovingPoint highlights the point of the initial active step, and Growing
                // switches all four axis limits to automatic. Other types are captured as
                // prepared.
                if (this.selectedTopDiagramDisplayType == DiagramDisplayType.MovingPoint)
                    diagram.HighlightedPoint = GetIndexOfHighlightedPoint(this.initialActiveStep, diagram.MonitorType);
                else if (this.selectedTopDiagramDisplayType == DiagramDisplayType.Growing)
                {
                    diagram.UseXAutoMinValue = true;
                    diagram.UseXAutoMaxValue = true;
                    diagram.UseYAutoMinValue = true;
                    diagram.UseYAutoMaxValue = true;
                }

                // Top diagram screenshots are taken synchronously on the UI thread before the
                // worker starts, and the diagram settings are restored right away.
                display.TopScreenShot = display.DiagramView.TakeScreenShot((int)display.DiagramView.ActualWidth, (int)display.DiagramView.ActualHeight);
                // Restored right after the capture, so the live diagram shows the initial step
                // again before the worker starts.
                display.RestoreDiagramSettings(this.initialActiveStep);
            }

            var shownTopStructureDisplays = this.AvailableTopStructureDisplays.Where(s => s.IsEnabled && this.WriteTopImages);
            foreach (var display in shownTopStructureDisplays)
            {
                var sw = display.StructureWindow.structureView.SceneControl;
                // Top structure images are captured from the scenes as they stand when the report
                // starts, before the color scales are changed further down.
                display.TopScreenShot = sw.TakeScreenshot(sw.Width, sw.Height);
            }

            var shownStepDiagramDisplays = this.AvailableStepDiagramDisplays.Where(d => d.IsEnabled && this.WriteStepImages);
            foreach (var display in shownStepDiagramDisplays)
            {
                display.PrepareToRender(this.selectedStepDiagramDisplayType);

                if (selectedStepDiagramDisplayType == DiagramDisplayType.MovingPoint)
                {
                    // Under MovingPoint, screenshots for the steps up to the initial one are taken
                    // here, before any step is switched. The worker adds only the steps after it.
                    display.TakeScreenShotsUpToActiveStep(steps, (int)display.DiagramView.ActualWidth, (int)display.DiagramView.ActualHeight);
                }
            }

            // The color scales and the view-center flag are saved in the order of structureWindows
            // that have a PostProcessObject. RunWorkerCompleted restores them per window using
            // savedStructureWindows, which keeps the same order.
            List<ColorScaleSettings> savedScalarColorScales = new List<RennoVex.ColorScaleSettings>();
            List<ColorScaleSettings> savedVectorColorScales = new List<RennoVex.ColorScaleSettings>();
            List<ColorScaleSettings> savedTensorColorScales = new List<RennoVex.ColorScaleSettings>();
            List<bool> savedFixViewCenterCoords = new List<bool>();
            List<StructureWindow> savedStructureWindows = new List<StructureWindow>();
            // Each window adds exactly one entry to each of the five saved lists in this loop, so
            // index j in RunWorkerCompleted addresses the same window in all of them.
            foreach (var sw in this.structureWindows.Where(s => s.Scene.PostProcessObject != null))
            {
                var pp = sw.Scene.PostProcessObject;
                var frozenView = pp.FixViewCenterCoords;

                var csPrevS = pp.GetColorScaleSettings(ResultType.Scalar);
                var csPrevV = pp.GetColorScaleSettings(ResultType.Vector);
                var csPrevT = pp.GetColorScaleSettings(ResultType.Tensor);
                savedScalarColorScales.Add(csPrevS);
                savedVectorColorScales.Add(csPrevV);
                savedTensorColorScales.Add(csPrevT);
                savedFixViewCenterCoords.Add(frozenView);
                savedStructureWindows.Add(sw);

                // The scalar scale is switched only when scalars are displayed, but the vector and
                // tensor scales are switched for every window.
                if (pp.AreDisplayedScalars)
                {
                    var csS = new ColorScaleSettings(csPrevS);
                    // AllStepsMinMax keeps one color range across every step, so step images stay
                    // comparable.
                    csS.ColorScaleType = ColorScaleTypes.AllSteps;
                    csS.CheckAllValues(true);
                    pp.SetColorScaleSettings(csS);
                }
                var csV = new ColorScaleSettings(csPrevV);
                csV.ColorScaleType = ColorScaleTypes.AllSteps;
                csV.CheckAllValues(true);
                pp.SetColorScaleSettings(csV);
                var csT = new ColorScaleSettings(csPrevT);
                csT.ColorScaleType = ColorScaleTypes.AllSteps;
                csT.CheckAllValues(true);
                pp.SetColorScaleSettings(csT);
                // Freezing the view center keeps the camera from moving between step screenshots.
                pp.FixViewCenterCoords = true;
                // These refresh and fix calls run once, for the step that is current now, before
                // the worker activates any other step.
                pp.UpdatePlaneAnnotations();
                pp.UpdateCutPlane1DEvolutions();

                pp.Update1DEvolutionDisplacementsAbovePlanes();
                pp.FixEvolution1DDisplacements();
                pp.FixVectorMaxLength();
                pp.FixTensorMaxLength();
                sw.Scene.InvokeRedraw(true, false);
            }

            // A new worker per run. Progress reporting and cancellation are switched on because
            // the step loop uses both.
            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;

            this.ProgressValue = 0;
            // Setting WorkInProgress switches the command title to the cancel text and disables OK
            // and the data-request editor until completion.
            this.WorkInProgress = true;

            // Filled only in ProgressChanged, which runs on the UI thread, so the worker never
            // touches this list directly.
            var reportBlocks = new List<ReportStepBlock>();

            // Stays null when input parameters are off. writeReport checks the same flag and then
            // skips the section.
            List<ReportInputBlock> inputBlocks = null;

            // Lazy queries, evaluated inside each step's dispatcher call. Enabled flags changed
            // during the run therefore take effect for later steps.
            var shownsEvolution1dStructureDefinitions = this.AvailableEvolution1dStructureDefinitions.Where(ss => ss.IsEnabled );
            var shownStepStructureDisplays = this.AvailableStepStructureDisplays.Where(ss => ss.IsEnabled && this.WriteStepImages);

            // Input-parameter sections are gathered on the UI thread before the worker starts, so
            // the dialog is busy while their commands run.
            if (this.writeInputParameters)
            {
                // Each entry pairs a section title with its output command. A section is included
                // only when its flag is set and its command exists for this analysis.
                List<(string, string)> commandPairs = new List<(string, string)>();
                inputBlocks = new List<ReportInputBlock>();
                // Each command property is read twice here, and each read reruns getOutputCommand
                // against the hidden model.
                if (this.writeFeModelCharacteristics && this.WriteFeModelCharacteristicsOutputCommand != null)
                    commandPairs.Add(("FE Model Characteristics", this.WriteFeModelCharacteristicsOutputCommand));

                if (this.writeSolutionCharacteristics && this.WriteSolutionCharacteristicsOutputCommand != null)
                    commandPairs.Add(("Solution Characteristics", this.WriteSolutionCharacteristicsOutputCommand));

                if (this.writeEigenValuesCharacteristics && this.WriteEigenValuesCharacteristicsOutputCommand != null)
                    commandPairs.Add(("Eigenvalues Characteristics", this.WriteEigenValuesCharacteristicsOutputCommand));

                if (this.writeArcLengthParams && this.WriteArcLengthParamsOutputCommand != null)
                    commandPairs.Add(("Arc Length Params", this.WriteArcLengthParamsOutputCommand));

                if (this.writeLineSearchParams && this.WriteLineSearchParamsOutputCommand != null)
                    commandPairs.Add(("Line Search Params", this.WriteLineSearchParamsOutputCommand));

                if (this.writeFatigueData && this.WriteFatigueDataOutputCommand != null)
                    commandPairs.Add(("Fatigue Data", this.WriteFatigueDataOutputCommand));

                if (this.writeMaterials && this.WriteMaterialsOutputCommand != null)
                    commandPairs.Add(("Material", this.WriteMaterialsOutputCommand));

                if (this.writeInputParameters)
                {
                    // The commands run one after the other in the fixed order of the pairs above,
                    // so the report lists the sections in that order.
                    foreach (var cp in commandPairs)
                    {
                        // Output commands write into the shared output window. It is cleared first
                        // so that only this command's text is captured.
                        WindowManager.CurrentInstance.OutputWindow.textEditor.Clear();
                        // Input commands run against the model cache of the initial active step,
                        // the step that was active when the dialog opened.
                        Analysis.Current.ExecuteOutputCommand(cp.Item2, MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs), false, this.initialActiveStep.FEModelCache, false);

                        // ReportInputBlock receives the section title and the captured text.
                        // writeReport later reads its Quantities, Units and Values.
                        var inputBlock = new ReportInputBlock(cp.Item1, WindowManager.CurrentInstance.OutputWindow.textEditor.Text);
                        inputBlocks.Add(inputBlock);
                    }
                }
            }

            #region BackgroundWorker.DoWork
            // Runs on the worker thread, but every step's rendering and output-command work is
            // marshalled back to the UI dispatcher, so the worker only sequences steps, checks
            // cancellation and reports progress.
            backgroundWorker.DoWork += (object s, DoWorkEventArgs e) =>
            {
                // The initially active step is deactivated before the per-step loop so that each
                // reported step can be activated in turn. ActivateInitialStep restores it when the
                // run completes.
                this.initialActiveStep.Deactivate();

                // A pending cancel sets Cancel here without returning. The loop below checks again
                // before doing any work.
                if (this.backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                }
                // When output data is off or no enabled item has a command, and neither step
                // images nor 1D evolutions are requested, there is nothing to gather per step.
                // Progress jumps to 100 and the run ends as cancelled.
                if (!this.WriteOutputData || this.AvailableOutputItems.Count(i => i.IsEnabled && !string.IsNullOrEmpty(i.OutputCommand)) == 0)
                {
                    if (!this.WriteStepImages && !this.WriteEvolution1d)
                    {
                        // Reports 100 so the progress bar shows completion before the completion
                        // handler runs.
                        this.backgroundWorker.ReportProgress(100);
                        // Cancel is set on this early exit, but RunWorkerCompleted still writes
                        // the report, because it checks only e.Error and not e.Cancelled.
                        e.Cancel = true;
                        return;
                    }
                }

                // 1-based position used for the progress percentage. It advances only after a step
                // block comes back.
                int number = 1;
                foreach (var step in steps)
                {
                    // Cancellation is checked before each step and again after its block is
                    // reported, so a cancel takes effect at the next step boundary.
                    if (this.backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Each step reports two progress values, one halfway through and one at its
                    // end. With 4 steps, step 1 reports (0.5/4)*100 = 12 and then 25, and step 4
                    // reports 87 and then 100.
                    int progressValue = (int)(((number - 0.5f) / (float)steps.Length) * 100.0f);
                    int progressValue2 = (int)(((float)number / (float)steps.Length) * 100.0f);

                    if (this.backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Builds one step's block on the UI thread. It loads and activates the model,
                    // captures the structures, refreshes monitors and captures the diagrams, and
                    // runs the output commands. It then refreshes the evolution texts, collects
                    // this step's images and CSV texts, and unloads the model unless it is to be
                    // kept.
                    Func<AnalysisStep, ReportStepBlock> runAndCreateStepBlock = new Func<AnalysisStep, ReportStepBlock>((stepToActivate) =>
                    {
                        // This loads the model of the loop variable step, while the cache
                        // activation below uses stepToActivate. Both refer to the same step
                        // because Invoke passes step as the argument.
                        step.LoadModel();
                        // Model activation is skipped for a step with no model cache, and the
                        // captures below then use the scenes as they stand.
                        if (stepToActivate.FEModelCache != null)
                            stepToActivate.FEModelCache.SetAsActive(stepToActivate.KeepModelInMemory);

                        ReportStepBlock retValReportStepBlock;

                        foreach (var ss in shownStepStructureDisplays)
                        {
                            // Each structure is refreshed for the newly active step, with its
                            // visible groups reset, and fully redrawn before its screenshot.
                            PostProcess stepPostProcObj = ss.StructureWindow.Scene.PostProcessObject;
                            stepPostProcObj.UpdatePlaneAnnotations();
                            stepPostProcObj.UpdateCutPlane1DEvolutions();
                            stepPostProcObj.Update1DEvolutionDisplacementsAbovePlanes();
                            stepPostProcObj.ResetVisibleGroups();
                            ss.StructureWindow.Scene.InvokeRedraw(true, true);

                            SceneControl sceneControl = ss.StructureWindow.structureView.SceneControl;
                            var ppo = ss.StructureWindow.Scene.PostProcessObject;
                            {
                                // Screenshots are keyed by step number. A later block for the same
                                // number would overwrite the earlier image.
                                ss.ScreenShots[stepToActivate.Number] = sceneControl.TakeScreenshot(sceneControl.Width, sceneControl.Height);
                            }

                        }

                        // MovingPoint and Growing accept every display. Other display types only
                        // refresh steps numbered after the initial active step.
                        var shownStepDiagramDisplays2 = shownStepDiagramDisplays.Where(display => this.selectedStepDiagramDisplayType == DiagramDisplayType.MovingPoint || this.selectedStepDiagramDisplayType == DiagramDisplayType.Growing || stepToActivate.Number > initialActiveStep.Number);
                        // Monitors are refreshed once per step, and only when at least one diagram
                        // will be refreshed. The filter does not depend on the display, so it
                        // passes either all displays or none.
                        if (shownStepDiagramDisplays2.Count() > 0)
                            Analysis.Current.UpdateMonitors();

                        foreach (var sd in shownStepDiagramDisplays2)
                            sd.DiagramView.ActiveStep = stepToActivate;

                        // Every enabled step diagram is captured for each processed step, except
                        // the MovingPoint steps that were already captured before the run.
                        foreach (var display in this.AvailableStepDiagramDisplays.Where(d => d.IsEnabled && this.WriteStepImages))
                        {
                            // Under MovingPoint, steps up to the initial active step were already
                            // captured by TakeScreenShotsUpToActiveStep before the run, so they
                            // are skipped here.
                            if (this.selectedStepDiagramDisplayType == DiagramDisplayType.MovingPoint && stepToActivate.Number <= initialActiveStep.Number)
                                continue;

                            // Under types other than MovingPoint, a step up to the initial one is
                            // captured after the preparation below, with no highlight or axis
                            // change.
                            if (stepToActivate.Number > initialActiveStep.Number)
                            {
                                if (this.selectedStepDiagramDisplayType == DiagramDisplayType.MovingPoint)
                                {
                                    // Moves the highlight to this step's point.
                                    // GetIndexOfHighlightedPoint shows how the index is found.
                                    display.DiagramWindow.Diagram.HighlightedPoint = GetIndexOfHighlightedPoint(stepToActivate, display.Diagram.MonitorType);
                                }
                                else if (this.selectedStepDiagramDisplayType == DiagramDisplayType.Growing)
                                {
                                    display.Diagram.UseXAutoMinValue = true;
                                    display.Diagram.UseXAutoMaxValue = true;
                                    display.Diagram.UseYAutoMinValue = true;
                                    display.Diagram.UseYAutoMaxValue = true;
                                }
                            }
                            display.PrepareToRender(this.selectedStepDiagramDisplayType);

                            // Captures at the view's current ActualWidth and ActualHeight. A
                            // hidden or collapsed diagram view can yield a zero-sized image.
                            display.ScreenShots[stepToActivate.Number] = display.DiagramView.TakeScreenShot((int)display.DiagramView.ActualWidth, (int)display.DiagramView.ActualHeight);
                        }

                        // A block is created for every processed step, even one that ends up with
                        // no images, tables or evolutions, so every step still gets a page.
                        retValReportStepBlock = new ReportStepBlock(stepToActivate);
                        // WriteOutputData is checked per item. Switching it off therefore leaves
                        // OutputData empty, and writeReport emits no output tables.
                        foreach (var outputDataItem in this.AvailableOutputItems.Where(i => i.IsEnabled && this.WriteOutputData))
                        {
                            var lines = new List<string[]>();
                            // Each enabled item gets an entry even when its command is empty, so
                            // writeReport sees an empty line list for it and skips that table.
                            retValReportStepBlock.OutputData[outputDataItem] = lines;
                            if (!string.IsNullOrEmpty(outputDataItem.OutputCommand))
                            {
                                WindowManager.CurrentInstance.OutputWindow.textEditor.Clear();
                                // Runs against this step's model cache, whereas the input commands
                                // used the initial step's cache.
                                Analysis.Current.ExecuteOutputCommand(outputDataItem.OutputCommand.ToString(), MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs), false, stepToActivate.FEModelCache, false);

                                // The output window text is treated as CSV. Lines split on '\n'
                                // and cells split on ';', and empty lines and empty cells are
                                // dropped, so columns may shift when a cell is blank.
                                foreach (var l in WindowManager.CurrentInstance.OutputWindow.textEditor.Text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    // For example, the text line "x;;3" gives the two cells x and
                                    // 3.
                                    var line = l.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    lines.Add(line);
                                }
                            }
                        }

                        if (WriteEvolution1d)
                        {
                            foreach (var evolution1dStructureDisplay in shownsEvolution1dStructureDefinitions)
                            {
                                var evolution1dStructureDisplayPPO = evolution1dStructureDisplay.StructureWindow.Scene.PostProcessObject;

                                // Evolution windows are refreshed for this step the same way as
                                // the structure displays above, but no screenshot is taken of
                                // them.
                                evolution1dStructureDisplayPPO.UpdatePlaneAnnotations();
                                evolution1dStructureDisplayPPO.UpdateCutPlane1DEvolutions();
                                evolution1dStructureDisplayPPO.Update1DEvolutionDisplacementsAbovePlanes();
                                evolution1dStructureDisplayPPO.ResetVisibleGroups();
                                evolution1dStructureDisplay.StructureWindow.Scene.InvokeRedraw(true, true);

                                SceneControl sceneControl = evolution1dStructureDisplay.StructureWindow.structureView.SceneControl;
                                var ppo = evolution1dStructureDisplay.StructureWindow.Scene.PostProcessObject;

                                // UpdateEvolution1dText refreshes the CSV text of each enabled
                                // definition. That text is collected into the step block below.
                                foreach (var avd in evolution1dStructureDisplay.AvailableEvolution1dDefinitions.Where(e1d => e1d.IsEnabled))
                                {
                                    avd.UpdateEvolution1dText();
                                }

                            }
                        }

                        // This step's images are picked by key from each display's dictionary.
                        // Diagram and structure images go to separate lists, and writeReport
                        // places the structure images first.
                        foreach (var sd in shownStepDiagramDisplays)
                            foreach (var sh in sd.ScreenShots.Where(sh => sh.Key == stepToActivate.Number))
                                retValReportStepBlock.DiagramImages.Add(sh.Value);

                        foreach (var ss in shownStepStructureDisplays)
                            foreach (var sh in ss.ScreenShots.Where(sh => sh.Key == stepToActivate.Number))
                                retValReportStepBlock.StructureImages.Add(sh.Value);

                        // Each entry is a triple of window title, a label built from the reference
                        // plane ID, and the CSV text. Entries are gathered whenever definitions
                        // are enabled, even with WriteEvolution1d off; writeReport and the CSV
                        // writer check that switch.
                        foreach (var evolution1dStructureDisplay in shownsEvolution1dStructureDefinitions)
                            foreach (var evolution1dDefinition in evolution1dStructureDisplay.AvailableEvolution1dDefinitions.Where(e1d => e1d.IsEnabled))
                                retValReportStepBlock.Evolutions1dOfForcesAndMoments.Add((evolution1dStructureDisplay.StructureWindow.Title, $"Plane " + evolution1dDefinition.Generator.ReferencePlane.ID, evolution1dDefinition.Evolution1dOfForcesMomentsText_CSV));

                        // Models not marked to be kept are unloaded after each step so memory does
                        // not grow with the number of reported steps.
                        if (!step.KeepModelInMemory)
                            step.RemoveModel(true);

                        return retValReportStepBlock;
                    });

                    // Invoke blocks the worker until the step block is built on the UI thread.
                    // Background priority lets pending input and rendering run between steps, so
                    // the Cancel button stays responsive.
                    var reportStepBlockResult = this.dispatcher.Invoke(runAndCreateStepBlock, DispatcherPriority.Background, step);

                    // Invoke returns object. Only a step block is reported and counted; any other
                    // result leaves number unchanged.
                    if (reportStepBlockResult is ReportStepBlock reportStepBlock)
                    {
                        // The finished step block travels as the progress UserState, and
                        // ProgressChanged appends it to reportBlocks on the UI thread. The report
                        // therefore holds steps in the order they were processed.
                        this.backgroundWorker.ReportProgress(progressValue, reportStepBlock);

                        if (this.backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // The end-of-step report carries no block, so ProgressChanged only moves
                        // the bar.
                        this.backgroundWorker.ReportProgress(progressValue2);

                        number++;
                    }
                }
            };
            #endregion BackgroundWorker.DoWork

            #region BackgroundWorker.ProgressChanged
            // Runs on the UI thread for each ReportProgress call. Blocks arrive in processing
            // order, so reportBlocks follows the order of steps.
            backgroundWorker.ProgressChanged += (s, e) =>
            {
                this.ProgressValue = e.ProgressPercentage;

                var reportStepBlock = e.UserState as ReportStepBlock;
                if (reportStepBlock != null)
                {
                    reportBlocks.Add(reportStepBlock);
                }

                // The first progress report removes the wait cursor, so it covers the run only
                // until the first step block arrives.
                if (this.waitCursor != null)
                {
                    this.waitCursor.Dispose();
                    this.waitCursor = null;
                }
            };
            #endregion BackgroundWorker.ProgressChanged

            #region BackgroundWorker.RunWorkerCompleted
            // Runs on the UI thread. It restores diagram, step and scene state, writes the files,
            // and disposes the display screenshots.
            backgroundWorker.RunWorkerCompleted += (s, e) =>
            {
                //Vrati sa spat odmerovi posledneho aktivneho kroku
                if (this.WriteStepImages)
                {
                    // Each enabled step diagram that still has a window gets its settings for the
                    // initial step back, in BelongsToTab order.
                    var shownStepDiagramDisplays3 = this.AvailableStepDiagramDisplays
                            .Where(display => display.IsEnabled && display.DiagramWindow != null)
                            .OrderBy(d => d.BelongsToTab);

                    foreach (var sd in shownStepDiagramDisplays3)
                        sd.RestoreDiagramSettings(this.initialActiveStep);
                }

                // The initial step is reactivated before the scene redraws below, so the restored
                // windows show that step.
                this.ActivateInitialStep();

                // Restores every window saved before the run, by the index it was saved at.
                var shownStepStructureDisplays3 = savedStructureWindows;
                int j = 0;
                foreach (var ss in shownStepStructureDisplays3)
                {
                    var pp = ss.Scene.PostProcessObject;
                    pp.ResetVisibleGroups();
                    // Index j walks the structure windows in the order their settings were saved.
                    pp.FixViewCenterCoords = savedFixViewCenterCoords[j];
                    pp.SetColorScaleSettings(savedScalarColorScales[j]);
                    pp.SetColorScaleSettings(savedVectorColorScales[j]);
                    pp.SetColorScaleSettings(savedTensorColorScales[j]);

                    j++;
                    ss.Scene.InvokeRedraw(true, true);
                }

                // Enabled evolution windows are reset again. Their saved settings are found by
                // window, so a window that was not saved only gets its groups reset and a redraw.
                var shownsEvolution1dStructureDefinitions3 = this.AvailableEvolution1dStructureDefinitions.Where(d => d.IsEnabled);
                j = 0;
                foreach (var ss in shownsEvolution1dStructureDefinitions3)
                {
                    var pp = ss.StructureWindow.Scene.PostProcessObject;
                    pp.ResetVisibleGroups();
                    j = savedStructureWindows.IndexOf(ss.StructureWindow);
                    if (j > -1)
                    {
                        pp.FixViewCenterCoords = savedFixViewCenterCoords[j];
                        pp.SetColorScaleSettings(savedScalarColorScales[j]);
                        pp.SetColorScaleSettings(savedVectorColorScales[j]);
                        pp.SetColorScaleSettings(savedTensorColorScales[j]);
                    }

                    ss.StructureWindow.Scene.InvokeRedraw(true, true);
                }

                if (this.waitCursor != null)
                {
                    this.waitCursor.Dispose();
                    this.waitCursor = null;
                }

                // A user cancel also reaches the else branch, so the report then holds only the
                // steps finished before the cancel.
                if (e.Error != null)
                {
                    WindowManager.ReportMessage("Can not create report." + Environment.NewLine + e.Error.Message, "Error while creating report");
                }
                else
                {
                    // The report is written here, on the UI thread after the worker ends, from
                    // blocks collected during progress events.
                    writeReport(
                        inputBlocks,
                        shownTopStructureDisplays.Select(d => d.TopScreenShot),
                        shownTopDiagramDisplays.Select(d => d.TopScreenShot),
                        reportBlocks
                    );

                    // The CSV is written only on success and only when both 1D evolution and CSV
                    // output are on. Its overwrite was confirmed before the run started.
                    if (WriteEvolution1d && WriteEvolution1dToCSV)
                    {
                        writeEvolution1dToFile(reportBlocks);
                    }
                }

                // Cleared before the displays are disposed and the scenes restored. The requery at
                // the end refreshes the commands that depend on it.
                this.WorkInProgress = false;

                // Displays are disposed after the report is written because their screenshots are
                // embedded there.
                foreach (var display in shownTopStructureDisplays)
                    display.Dispose();

                foreach (var display in shownTopDiagramDisplays)
                    display.Dispose();

                foreach (var display in shownStepDiagramDisplays)
                    display.Dispose();

                foreach (var display in shownStepStructureDisplays)
                    display.Dispose();

                int i = 0;
                foreach (var scene in stepScenes)
                {
                    scene.IsActive = stepScenesActive[i];
                    i++;
                }
                i = 0;
                foreach (var scene in topScenes)
                {
                    scene.IsActive = topScenesActive[i];
                    i++;
                }

                // Asks WPF to re-query CanExecute, so buttons gated on WorkInProgress and file
                // existence refresh.
                CommandManager.InvalidateRequerySuggested();
            };
            #endregion BackgroundWorker.RunWorkerCompleted

            // Returns at once; the rest of the work happens in the handlers above.
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Overwrites the CSV. Each step becomes one line starting with "Step; N;", followed by the
        /// concatenated evolution CSV texts of that step.
        /// </summary>
        private void writeEvolution1dToFile(List<ReportStepBlock> stepBlocks)
        {
            // Evolution1dFullPath is recomputed on each read: once here for the writer and once
            // more for the existence test.
            var evolution1dFile = Evolution1dFullPath;
            if (File.Exists(Evolution1dFullPath))
            {
                File.Delete(evolution1dFile);
            }

            // A StreamWriter created from a path alone writes UTF-8 without a byte order mark and
            // creates the file.
            using (StreamWriter sw = new StreamWriter(evolution1dFile))
            {
                foreach(var stepBlock in stepBlocks)
                {
                    // For example, step 3 with two collected evolutions gives "Step; 3;" followed
                    // directly by both CSV texts, then a newline. Steps appear in the order of
                    // reportBlocks.
                    sw.Write($"Step; {stepBlock.Step.Number};");
                    foreach(var ev1d in stepBlock.Evolutions1dOfForcesAndMoments)
                    {
                        sw.Write(ev1d.Item3);
                    }
                    // Flushing after each step pushes every finished line to the file as it is
                    // written.
                    sw.Write('\n'); sw.Flush();
                }
            }
        }

        /// <summary>
        /// Builds the RTF with a header, a cover page with metadata, the top images, the
        /// input-parameter tables, and then one page per step with images, output tables and
        /// evolution tables. Any existing file at the path is deleted first.
        /// </summary>
        private void writeReport(List<ReportInputBlock> inputBlocks, IEnumerable<Bitmap> topStructureImages, IEnumerable<Bitmap> topDiagramImages, List<ReportStepBlock> stepBlocks)
        {
            // The document is built in memory and saved once at the end. Because the old file is
            // removed first, an exception while building leaves no report file at the path.
            var path = OutputFilename;

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            #region Header section initialize
            // Colors are registered with the document, and the returned handles are used below for
            // borders and backgrounds.
            RtfDocument document = new RtfDocument(PaperSize.A4, PaperOrientation.Portrait, Lcid.English_UnitedStates);
            var cdTransparent = document.createColor(Color.Transparent);
            var cdDarkGray = document.createColor(new RtfColor(128, 128, 128)); // 0.5f gray
            var cdGray = document.createColor(Color.LightGray);
            var cdWhite = document.createColor(Color.White);
            // Header shades lighten from main header to sub-header to sub-sub-header: grey 230,
            // 240 and 248.
            var cdHeaderColor = document.createColor(new RtfColor(230, 230, 230));
            var cdSubHeaderColor = document.createColor(new RtfColor(240, 240, 240));
            var cdSubSubheaderColor = document.createColor(new RtfColor(248, 248, 248));
            var cdDarkGray2 = document.createColor(new RtfColor(128, 128, 128));
            var cdOrange = document.createColor(Color.DarkGray);
            var cdRed = document.createColor(Color.DarkGray);
            // The page header holds the company name and the report title on one left-aligned
            // line.
            var hp = document.Header.addParagraph();
            hp.Alignment = Align.Left;

            var headerString = new System.Text.StringBuilder();
            if (this.CompanyName != null)
                headerString.Append(this.CompanyName);
            // This pads the header with tabs so the title sits toward the right, taking one tab
            // off per 7 characters of company name. A 14-character name gives 10 - 2 = 8 tabs.
            // Names of 70 characters or more give no tabs.
            int myLength = 10;
            if (this.CompanyName != null)
                myLength -= this.CompanyName.Length / 7;
            for (int i = 0; i < myLength; i++)
                headerString.Append('\t');
            headerString.Append("  ATENA Analysis Report");

            hp.setText(headerString.ToString());
            hp.Margins[Direction.Bottom] = 8.0f;


            // The footer is an empty paragraph with only a top margin.
            var fp = document.Footer.addParagraph();
            fp.Margins[Direction.Top] = 8.0f;

            // The cover opens with a 28-point bold title, with a margin of 72 above and 48 below.
            var cover = document.addParagraph();
            cover.Alignment = Align.Center;
            cover.setText("ATENA ANALYSIS REPORT");
            cover.Margins[Direction.Top] = 72f;
            cover.Margins[Direction.Bottom] = 48f;
            var cformat = cover.addCharFormat();
            cformat.FontSize = 28;
            cformat.FontStyle.addStyle(FontStyleFlag.Bold);

            // The project name comes from WindowManager and uses the same 28-point bold style as
            // the title.
            var cover2 = document.addParagraph();
            cover2.Alignment = Align.Center;
            cover2.setText(WindowManager.CurrentInstance.ProjectName);
            var cformat2 = cover2.addCharFormat();
            cformat2.FontSize = 28;
            cformat2.FontStyle.addStyle(FontStyleFlag.Bold);

            if (this.AnalysisNote != null)
            {
                cover2 = document.addParagraph();
                cover2.Alignment = Align.Center;

                cover2.setText(this.AnalysisNote);
                cover2.addCharFormat().FontSize = 16;
                
            }

            // The bottom margin goes on whichever paragraph cover2 holds last: the note when there
            // is one, otherwise the project name.
            cover2.Margins[Direction.Bottom] = 36f;

            // Borderless two-by-two table holding the product version and the creation date.
            var table = document.addTable(2, 2, 12);
            table.setOuterBorder(BorderStyle.None, 0, cdTransparent);
            table.setInnerBorder(BorderStyle.None, 0, cdTransparent);
            table.Alignment = Align.Left;

            var cell = table.cell(0, 0);
            var p = cell.addParagraph();
            p.Alignment = Align.Left;
            p.setText("Product version:");
            // The first column is set to 100 wide and the width it gives up is added to the second
            // column, so the table keeps its total width.
            int diff = (int)cell.Width - 100;
            cell.Width = 100;

            // For example, if the cells start 250 wide, diff is 150. The first column shrinks to
            // 100 and the second grows by 150, in both rows.
            cell = table.cell(0, 1);
            cell.Width += diff;
            var about = new AboutCommonContent();
            p = cell.addParagraph();
            p.Alignment = Align.Left;
            // The version strings come from AboutCommonContent, and the newline puts the core
            // version on a second line.
            p.setText($"ATENA {about.Version}\n{about.CoreVersion}");

            cell = table.cell(1, 0);
            cell.Width = 100;
            p = cell.addParagraph();
            p.Alignment = Align.Left;
            p.setText("Date:");
            
            cell = table.cell(1, 1);
            cell.Width += diff;
            p = cell.addParagraph();
            p.Alignment = Align.Left;

            // Local time, zero-padded as year-month-day and hour:minute:second.
            var time = DateTime.Now;
            p.setText($"{time.Year:D4}-{time.Month:D02}-{time.Day:D02} {time.Hour:D02}:{time.Minute:D02}:{time.Second:D02}\n");
            #endregion

            // Top images are embedded in order, structures first and then diagrams, and each
            // bitmap is disposed after being encoded as PNG.
            var images = new List<Bitmap>(topStructureImages.Count() + topDiagramImages.Count());
            images.AddRange(topStructureImages);
            images.AddRange(topDiagramImages);
            // Each top image is encoded to PNG in memory and added to the document. The memory
            // stream is disposed once addImage has returned.
            foreach (var img in images)
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    img.Save(outputStream, System.Drawing.Imaging.ImageFormat.Png);
                    var image = document.addImage(outputStream);
                    image.Margins[Direction.Top] = 4;
                    image.Margins[Direction.Bottom] = 4;
                    image.Margins[Direction.Left] = 4;
                    image.Margins[Direction.Right] = 4;
                    // With auto width only the height is fixed and the aspect ratio decides the
                    // width. Otherwise both dimensions come from the settings.
                    image.KeepAspectRatio = this.IsAutoTopImageWidth;

                    image.Heigth = this.TopImageHeight;
                    if (!this.IsAutoTopImageWidth)
                        image.Width = this.TopImageWidth;

                    // Top images each start a new paragraph and are centered, unlike step images,
                    // which stay in one paragraph and are fully justified.
                    image.StartNewPara = true;
                    image.StartNewPage = false;
                    image.Alignment = Align.Center;
                }
                // Disposes the TopScreenShot bitmap here. The display objects themselves are
                // disposed later in RunWorkerCompleted.
                img.Dispose();
            }

            // The heading is written whenever input parameters are on, even when no section
            // produced a block.
            if (this.WriteInputParameters)
            {
                // Two paragraphs are added and only the second starts a new page, so the first
                // stays as an empty paragraph after the previous content. Step pages use the same
                // pattern.
                p = document.addParagraph();
                p = document.addParagraph();
                p.StartNewPage = true;
                p.Alignment = Align.Left;
                var cf = p.addCharFormat();
                cf.FontSize = 20;
                cf.FontStyle.addStyle(FontStyleFlag.Bold);
                p.setText("Analysis Input Parameters\n");

                if (inputBlocks != null)
                {
                    foreach (var inputBlock in inputBlocks)
                    {
                        // One table is written for each row of Values, pairing that row with the
                        // block's Quantities and Units.
                        foreach (var values in inputBlock.Values)
                        {

                            p = document.addParagraph();
                            // A table is drawn only when each value row has exactly as many cells
                            // as there are quantities, and units are absent, empty or of the same
                            // length. Other rows add an empty paragraph.
                            if (inputBlock.Quantities != null && inputBlock.Quantities.Length > 0
                                && inputBlock.Values != null && values.Length > 0
                                && values.Length == inputBlock.Quantities.Length
                                && (inputBlock.Units == null || inputBlock.Quantities.Length == inputBlock.Units.Length || inputBlock.Units.Length == 0))
                            {
                                // Units get their own column only when at least one unit is not
                                // blank.
                                bool showUnits = inputBlock.Units != null && inputBlock.Units.Any(u => !string.IsNullOrWhiteSpace(u));

                                // An empty quantity counts only when its unit is blank or missing
                                // too. lastValueEmpty requires at least two quantities, so a
                                // single quantity is never counted twice.
                                bool firstValueEmpty = string.IsNullOrWhiteSpace(inputBlock.Quantities.First()) && (inputBlock.Units == null || inputBlock.Units.Length == 0 || string.IsNullOrWhiteSpace(inputBlock.Units.First()));
                                bool lastValueEmpty = inputBlock.Quantities.Length > 1 && string.IsNullOrWhiteSpace(inputBlock.Quantities.Last()) && (inputBlock.Units == null || inputBlock.Units.Length == 0 || string.IsNullOrWhiteSpace(inputBlock.Units.Last()));

                                int colCount = showUnits ? 3 : 2;
                                // Two title rows come on top of one row per quantity. An empty
                                // first or last quantity drops one row. The loop below skips an
                                // empty first quantity, so the dropped rows are the empty ones.
                                int rowsCount = inputBlock.Quantities.Length + 2;
                                int skip = firstValueEmpty ? 1 : 0;
                                if (firstValueEmpty)
                                    rowsCount--;
                                if(lastValueEmpty)
                                    rowsCount--;
                                // For example, quantities [blank, a, b, blank] without units give
                                // 4 + 2 - 2 = 4 rows. Rows 2 and 3 read indices 1 and 2, so both
                                // blank quantities are left out.
                                var t = document.addTable(rowsCount, colCount, 12);
                                t.Margins[Direction.Top] = 4;
                                t.Margins[Direction.Bottom] = 4;
                                // One main header row and one sub-header row make the two title
                                // rows: the merged block name and the column captions.
                                t.MainHeaderRowsCount = 1;
                                t.SubHeaderRowsCount = 1;
                                t.TitleRowCount = 2;

                                t.setOuterBorder(BorderStyle.Single, 1, cdDarkGray);
                                t.setInnerBorder(BorderStyle.Single, 1, cdGray);
                                t.RowBackgroundColour = cdWhite;
                                t.MainHeaderBackgroundColour = cdHeaderColor;
                                t.SubHeaderBackgroundColour = cdSubHeaderColor;

                                cell = t.merge(0, 0, 1, colCount);
                                p = cell.addParagraph();
                                p.setText(inputBlock.Name);
                                p.Alignment = Align.Center;

                                cell = t.cell(1, 0);
                                p = cell.addParagraph();
                                p.setText("Quantity");
                                p.Alignment = Align.Center;

                                cell = t.cell(1, 1);
                                p = cell.addParagraph();
                                p.setText("Value");
                                p.Alignment = Align.Center;

                                if (showUnits)
                                {
                                    cell = t.cell(1, 2);
                                    p = cell.addParagraph();
                                    p.setText("Units");
                                    p.Alignment = Align.Center;
                                }
                                t.setHeaderBorderColors(cdDarkGray2, cdDarkGray2);


                                for (int line = 2; line < rowsCount; line++)
                                {
                                    var quantity = inputBlock.Quantities[line - 2 + skip];
                                    quantity = StringToNicerStringConverter.Instance.Convert(quantity);

                                    var value = values[line - 2 + skip];

                                    // Given the table condition above, showUnits implies that
                                    // Units has as many entries as Quantities, so this index stays
                                    // in range.
                                    var units = showUnits ? inputBlock.Units[line - 2 + skip] : null;

                                    if (units != null)
                                    {
                                        // Only spaces are trimmed, not tabs or line breaks.
                                        units = units.TrimStart(new char[] { ' ' });
                                        units = units.TrimEnd(new char[] { ' ' });
                                    }

                                    cell = t.cell(line, 0);
                                    p = cell.addParagraph();
                                    p.setText(quantity);
                                    p.Alignment = Align.Left;
                                    p.Margins[Direction.Left] = 2;

                                    cell = t.cell(line, 1);
                                    p = cell.addParagraph();

                                    // double.TryParse uses the current culture, so a value written
                                    // with a different decimal separator may count as text and be
                                    // left-aligned.
                                    double tDouble;
                                    // Numeric values are right-aligned. Text values are converted
                                    // for display and left-aligned.
                                    if (double.TryParse(value, out tDouble))
                                    {
                                        p.Alignment = Align.Right;
                                        p.Margins[Direction.Right] = 2;
                                    }
                                    else
                                    {
                                        value = StringToNicerStringConverter.Instance.Convert(value);

                                        p.Alignment = Align.Left;
                                        p.Margins[Direction.Left] = 2;
                                    }

                                    p.setText(value);

                                    if (units != null)
                                    {
                                        cell = t.cell(line, 2);
                                        p = cell.addParagraph();
                                        p.setText(units);
                                        p.Alignment = Align.Left;
                                        p.Margins[Direction.Left] = 2;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each step block gets its own page, in the order of stepBlocks.
            foreach (var stepBlock in stepBlocks)
            {
                p = document.addParagraph();
                p = document.addParagraph();
                p.StartNewPage = true;
                var cf = p.addCharFormat();
                cf.FontSize = 20;
                cf.FontStyle.addStyle(FontStyleFlag.Bold);
                p.setText($"Step {stepBlock.Step.Number}\n");

                // Structure images come before diagram images on each step page.
                var images2 = new List<Bitmap>(stepBlock.StructureImages.Count() + stepBlock.DiagramImages.Count());
                images2.AddRange(stepBlock.StructureImages);
                images2.AddRange(stepBlock.DiagramImages);
                foreach (var img in images2)
                {
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        img.Save(outputStream, System.Drawing.Imaging.ImageFormat.Png);
                        var image = document.addImage(outputStream);
                        image.Margins[Direction.Top] = 4;
                        image.Margins[Direction.Bottom] = 4;
                        image.Margins[Direction.Left] = 4;
                        image.Margins[Direction.Right] = 4;
                        image.StartNewPage = false;
                        image.StartNewPara = false;
                        image.Alignment = Align.FullyJustify;
                        // Step images follow the same auto-width rule as top images, using the
                        // step sizes.
                        image.KeepAspectRatio = this.IsAutoStepImageWidth;

                        image.Heigth = this.StepImageHeight;
                        if (!this.IsAutoStepImageWidth)
                            image.Width = this.StepImageWidth;
                    }
                    img.Dispose();
                }

                // An empty paragraph separates the images from the tables that follow.
                document.addParagraph();

                if (stepBlock.OutputData.Count > 0)
                {
                    // Items with no lines, whether from an empty command or from empty output, are
                    // skipped.
                    foreach (var od in stepBlock.OutputData.Where(o => o.Value.Count > 0))
                    {
                        document.addParagraph();
                        
                        // The first line containing a dashed cell marks the end of the preamble.
                        // The data starts on the line after it.
                        int myDataStartLine = -1;

                        int line = 0;
                        foreach (var values in od.Value)
                        {
                            
                            foreach(var value in values)
                            {
                                // A separator needs sixteen dashes within a single cell, and the
                                // first line that has one ends the search.
                                if(value.Contains("----------------"))
                                {
                                    myDataStartLine = line;
                                    break;
                                }
                            }
                            if (myDataStartLine > -1)
                                break;

                            line++;
                        }

                        int rowsCount = od.Value.Count;

                        // The table keeps 2 title rows plus the lines after the separator. With 10
                        // lines and the separator at index 3, the table gets 10 - 4 + 2 = 8 rows.
                        rowsCount = rowsCount - (myDataStartLine + 1) + 2;

                        // The column count is the widest line's cell count, less one when the last
                        // column is empty everywhere.
                        int columnNumber = od.Value.Max(d => d.Length);
                        // A trailing column that is never filled, or is blank in every full-length
                        // row, is left out of the table.
                        if (od.Value.All(r => (r.Length < columnNumber) || string.IsNullOrWhiteSpace(r.Last())))
                            columnNumber--;

                        var t = document.addTable(rowsCount, columnNumber, 12);
                        t.Margins[Direction.Top] = 8;
                        t.Margins[Direction.Bottom] = 8;
                        // TitleRowCount comes to 4. Rows 0 and 1 hold the merged titles, and rows
                        // 2 and 3, the first two lines after the separator, are styled as headers
                        // too. Those two lines are also centered when they are not numeric.
                        t.MainHeaderRowsCount = 2;
                        t.SubHeaderRowsCount = 2;
                        t.SubSubHeaderRowsCount = 0;

                        t.setOuterBorder(BorderStyle.Single, 1, cdDarkGray);
                        t.setInnerBorder(BorderStyle.Single, 1, cdGray);
                        t.setHeaderBorderColors(cdDarkGray2, cdDarkGray2);
                        t.RowBackgroundColour = cdWhite;
                        t.MainHeaderBackgroundColour = cdHeaderColor;
                        t.SubHeaderBackgroundColour = cdSubHeaderColor;
                        t.SubSubHeaderBackgroundColour = cdSubSubheaderColor;
                        t.TitleRowCount = t.MainHeaderRowsCount + t.SubHeaderRowsCount + t.SubSubHeaderRowsCount;


                        string outputName = od.Key.GetOutputName();
                        string outputOption = od.Key.GetOutputOption();
                        string outputDomain = od.Key.GetOutputDomain();
                        string outputEntity = null;

                        cell = t.merge(0, 0, 1, columnNumber);
                        cell.AlignmentVertical = AlignVertical.Middle;
                        p = cell.addParagraph();
                        p.Alignment = Align.Center;

                        // For example, name Stress with no option and domain Body gives "Stress in
                        // Body".
                        p.setText(string.Format("{0}{1} in {2}{3}", outputName, outputOption != null ? (" " + outputOption) : string.Empty, outputDomain, (outputEntity != null ? (" (" + outputEntity + ")") : string.Empty)));

                        cell = t.merge(1, 0, 1, columnNumber);
                        cell.AlignmentVertical = AlignVertical.Middle;
                        p = cell.addParagraph();
                        p.Alignment = Align.Center;
                        // The second title row names the step, its iteration count and its time.
                        p.setText($"Step {stepBlock.Step.Number}, iteration {stepBlock.Step.Iterations.Value} at time {stepBlock.Step.Time}");

                        var start = myDataStartLine + 1;
                        int col = 0;
                        // Data rows are filled from the line after the separator to the last line.
                        for (line = start; line < od.Value.Count; line++)
                        {
                            var values = od.Value[line];
                            col = 0;
                            foreach (var v in values)
                            {
                                var value = v.TrimStart(new char[] { ' ' });
                                value = value.TrimEnd(new char[] { ' ' });

                                // The earlier split already removed empty cells, so only cells
                                // made of spaces end up empty here. They still advance the column.
                                if (string.IsNullOrEmpty(value))
                                {
                                    col++;
                                    continue;
                                }
                                // Data lines are placed from row 2 on, below the two title rows.
                                cell = t.cell(line - start + 2, col);
                                cell.AlignmentVertical = AlignVertical.Middle;
                                p = cell.addParagraph();

                                double tDouble;
                                // Numbers are right-aligned, the two header lines are centered,
                                // and other text is left-aligned.
                                if (double.TryParse(value, out tDouble))
                                {
                                    p.Alignment = Align.Right;
                                    cell.Alignment = Align.Right;
                                    p.Margins[Direction.Right] = 2;
                                }
                                else if ((line == start || line == (start + 1)))
                                {
                                    p.Alignment = Align.Center;
                                    cell.Alignment = Align.Center;
                                }
                                else
                                {
                                    p.Margins[Direction.Left] = 2;
                                    p.Alignment = Align.Left;
                                    cell.Alignment = Align.Left;
                                }

                                p.setText(value);

                                col++;
                            }
                        }
                    }
                }

                // Evolution tables are added only when both switches are on and this step
                // collected at least one evolution.
                if (this.WriteEvolution1d && this.WriteEvolution1dToReport && stepBlock.Evolutions1dOfForcesAndMoments.Count > 0)
                {
                    foreach (var ev in stepBlock.Evolutions1dOfForcesAndMoments)
                    {
                        p = document.addParagraph();
                        p.StartNewPage = false;
                        p.Alignment = Align.Left;
                        p.addCharFormat().FontSize = 12;
                        // The CSV text is split into lines on \n, and empty lines are dropped.
                        var lines = ev.Item3.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

                        // start ends on the index of the first dashed line. When no such line
                        // exists, it ends on the last line and no rows are written.
                        int start = -1;
                        foreach (var l in lines)
                        {
                            start++;
                            if (l.StartsWith("--------"))
                                break;
                        }
                        int rowsCount = lines.Length - 1;
                        // Evolution rows are expected to have exactly 7 semicolon-separated cells.
                        // Rows of any other width are skipped.
                        int columnNumber = 7;

                        var t = document.addTable(rowsCount, columnNumber, 12);
                        t.Margins[Direction.Top] = 8;
                        t.Margins[Direction.Bottom] = 8;
                        // One main and one sub-header row give two title rows, matching the title
                        // and the caption row in the example above.
                        t.MainHeaderRowsCount = 1;
                        t.SubHeaderRowsCount = 1;
                        t.SubSubHeaderRowsCount = 0;

                        t.setOuterBorder(BorderStyle.Single, 1, cdDarkGray);
                        t.setInnerBorder(BorderStyle.Single, 1, cdGray);
                        t.setHeaderBorderColors(cdDarkGray2, cdDarkGray2);
                        t.RowBackgroundColour = cdWhite;
                        t.MainHeaderBackgroundColour = cdHeaderColor;
                        t.SubHeaderBackgroundColour = cdSubHeaderColor;
                        t.SubSubHeaderBackgroundColour = cdSubSubheaderColor;
                        t.TitleRowCount = t.MainHeaderRowsCount + t.SubHeaderRowsCount + t.SubSubHeaderRowsCount;


                        cell = t.merge(0, 0, 1, columnNumber);
                        cell.AlignmentVertical = AlignVertical.Middle;
                        p = cell.addParagraph();
                        p.Alignment = Align.Center;
                        p.setText($"Evolution 1d of Forces & Moments (\"{ev.Item1}\" - {ev.Item2})");

                        for (int line = start + 1; line < lines.Length; line++)
                        {
                            // \r and \n are removed so Windows line endings do not stick to the
                            // last cell. Unlike the output-data parsing, this split keeps empty
                            // cells.
                            var values = lines[line].Replace("\r", "").Replace("\n", "").Split(new char[] { ';' });
                            if (values.Length == columnNumber)
                            {
                                for (int col = 0; col < values.Length; col++)
                                {
                                    // Line l goes to row l-1, so the line just after the separator
                                    // fills row start, and the title occupies row 0.
                                    cell = t.cell(line - 1, col);
                                    cell.AlignmentVertical = AlignVertical.Middle;
                                    p = cell.addParagraph();

                                    // The line right after the dashes holds the column captions
                                    // and is centered. Values are right-aligned.
                                    if (line == start + 1)
                                    {
                                        cell.Alignment = Align.Center;
                                        p.Alignment = Align.Center;
                                    }
                                    else
                                    {
                                        cell.Alignment = Align.Right;
                                        p.Alignment = Align.Right;
                                        p.Margins[Direction.Right] = 2;
                                    }

                                    p.setText(values[col]);
                                }
                            }
                        }
                    }

                }
            }

            // Written in one save call, after all sections have been added.
            document.save(path);
        }

        /// <summary>
        /// Returns false for an empty path, or when the file exists and the user declines to
        /// overwrite it. Opening the existing file is used to detect that another program holds it,
        /// and the open stream is closed in finally.
        /// </summary>
        private static bool canWriteFile(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                WindowManager.ReportMessage("File path is empty.", "Empty file path", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (!string.IsNullOrWhiteSpace(filename) && File.Exists(filename))
            {
                bool canReplace = false;
                FileStream stream = null;
                try
                {
                    // File.Open with FileMode.Open requests read-write access with no sharing. A
                    // file held by another program therefore throws, and the catch below handles
                    // it.
                    stream = File.Open(filename, FileMode.Open);

                    // The overwrite question is asked while this stream is still open. finally
                    // closes it after the answer.
                    if (WindowManager.ReportMessage($"File \"{Path.GetFileName(filename)}\" already exists.\nDo you want to replace it?",
                        "File already exists!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                    {
                        canReplace = true;
                    }
                }
                catch
                {
                    // Any exception from opening is reported as the file being open elsewhere, and
                    // writing is refused.
                    WindowManager.ReportMessage($"File \"{Path.GetFileName(filename)}\" is already opened.\nClose the file if you want to replace it or choose another file name.",
                        "File is already opened!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    canReplace = false;
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
                return canReplace;
            }
            // A path that does not exist yet needs no confirmation.
            return true;
        }

        /// <summary>
        /// Ends the dialog with OK. It cancels a running report, restores the initial step and
        /// redraws when needed, then stores the choices as defaults and marks the project as
        /// changed before calling the base.
        /// </summary>
        protected override void OKExecute()
        {
            // Cancels any running report before the initial step is reactivated and the settings
            // are stored, so the worker does not keep switching steps afterwards.
            CancelProcess();

            // This is evaluated before ActivateInitialStep changes the step state, so it tells
            // whether the scenes need a redraw afterwards.
            bool needsRedraw = this.initialActiveStep == null || !this.initialActiveStep.IsActive || !this.initialActiveStep.ModelInMemory;
            ActivateInitialStep();

            if (needsRedraw)
            {
                foreach (var sw in this.structureWindows)
                {
                    // Every window passed to the constructor is visited here, so a missing
                    // post-process object is handled by the null-conditional call.
                    sw.Scene.PostProcessObject?.ResetVisibleGroups();
                    sw.Scene.InvokeRedraw(true, false);
                }
            }

            // Copies the current choices into the static defaults. Those defaults seed the next
            // dialog and are what Serialize writes to the project.
            saveStaticProperties();

            if (Analysis.Current != null)
                Analysis.Current.ParentProject.NeedToSave = true;

            base.OKExecute();
        }

        /// <summary>
        /// Only requests cancellation. The worker checks at step boundaries, so a step already
        /// running on the dispatcher finishes first, and RunWorkerCompleted still runs.
        /// </summary>
        public void CancelProcess()
        {
            if (this.backgroundWorker != null && this.backgroundWorker.IsBusy)
                this.backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Loads the model when it is not in memory, activates the step and refreshes the monitors.
        /// It is called at the end of every run and from OKExecute, and does nothing when there was
        /// no initial step.
        /// </summary>
        public void ActivateInitialStep()
        {
            if (this.initialActiveStep != null)
            {
                if (!this.initialActiveStep.ModelInMemory)
                    this.initialActiveStep.LoadModel();

                this.initialActiveStep.Activate();
                Analysis.Current.UpdateMonitors();
            }
        }

        /// <summary>
        /// Raises changes for the three enabled-state properties. Nothing else in this class raises
        /// the two display-type ones.
        /// </summary>
        public void UpdateIsEnabledProperties()
        {
            OnPropertyChanged("IsEnabledDataRequestVM");
            OnPropertyChanged("IsEnabledTopDisplayType");
            OnPropertyChanged("IsEnabledStepDisplayType");
        }
        #endregion Methods

        #region Commands

        private RichCommand startCancelReportCommand;
        public ICommand StartCancelReportCommand { get => this.startCancelReportCommand; }
            
        /// <summary>
        /// Titles that the WorkInProgress setter swaps on the start/cancel command.
        /// </summary>
        private static readonly string CreateReportString = "Create new report";
        private static readonly string CancelReportString = "Interrupt process";

        private RelayCommand browseForOutputFileCommand;
        public ICommand BrowseForOutputFileCommand { get => this.browseForOutputFileCommand; }

        private RelayCommand showReportCommand;
        public ICommand ShowReportCommand { get => this.showReportCommand; }

        #endregion

        #region Commands Methods

        /// <summary>
        /// The same command starts a report or, while one runs, requests cancellation. Both paths
        /// show a wait cursor, and ProgressChanged and RunWorkerCompleted dispose it.
        /// </summary>
        private void startCancelReportExecute(object param)
        {
            // When idle, a click starts a run; while a run is in progress, the same click cancels
            // it.
            if (!WorkInProgress)
            {
                // The report path is checked first. An empty path, a refused overwrite or a file
                // open elsewhere stops here, before anything is changed.
                if (!canWriteFile(this.OutputFilename))
                    return;

                // The CSV target is checked before anything starts, so a refused overwrite stops
                // the whole report.
                if (WriteEvolution1d && WriteEvolution1dToCSV && !canWriteFile(Evolution1dFullPath))
                    return;

                // An existing cursor is reused, for example one left from a cancel click that no
                // progress report has cleared yet.
                if (this.waitCursor == null)
                    this.waitCursor = new WaitCursor();

                this.ReportProgressVisibility = Visibility.Visible;
                if(WriteEvolution1d && WriteEvolution1dToCSV)
                    this.ShowEvolution1dVisibility = Visibility.Visible;

                createReportFromSteps(this.stepsToReport);
            }
            else
            {
                if (this.waitCursor == null)
                    this.waitCursor = new WaitCursor();

                CancelProcess();
            }
        }

        /// <summary>
        /// Depends only on having a report path. The command stays available during a run because
        /// it then acts as cancel.
        /// </summary>
        private bool startCancelReportCanExecute(object param)
        {
            return !string.IsNullOrWhiteSpace(OutputFilename);
        }

        private void showReportExecute(object param)
        {
            if (!File.Exists(this.OutputFilename))
            {
                WindowManager.ReportMessage("File '" + this.OutputFilename + "' does not exist!", "Can not show report");
            }
            else
            {
                try
                {
                    // UseShellExecute opens the file with the program the system associates with
                    // its type.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this.OutputFilename) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    WindowManager.ReportMessage("Can not show report in default report player." + Environment.NewLine + ex.Message, "Report error");
                }
            }
        }

        /// <summary>
        /// Disabled during a run and while the report file does not exist.
        /// </summary>
        private bool showReportCanExecute(object param)
        {
            return !WorkInProgress && !string.IsNullOrEmpty(OutputFilename) && File.Exists(OutputFilename);
        }

        private RelayCommand showEvolution1dCommand;
        public ICommand ShowEvolution1dCommand => showEvolution1dCommand;
        private void showEvolution1dExecute(object param)
        {
            if (!File.Exists(Evolution1dFullPath))
            {
                WindowManager.ReportMessage("File '" + Evolution1dFullPath + "' does not exist!", "Can not show evolution 1d report");
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Evolution1dFullPath) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    WindowManager.ReportMessage("Can not show evolution 1d in default player." + Environment.NewLine + ex.Message, "Report error");
                }
            }
        }

        private bool showEvolution1dCanExecute(object param)
        {
            return !WorkInProgress && !string.IsNullOrEmpty(Evolution1dFullPath) && File.Exists(Evolution1dFullPath);
        }

        private void browseForOutputFileExecute(object param)
        {
            // The dialog offers only RTF files and starts in the project folder when a project is
            // open.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Rtf file (*.rtf)|*.rtf";
            var project = WindowManager.CurrentInstance.CurrentProject;
            if (project != null)
                dlg.InitialDirectory = project.ProjectDirectory;
            if (dlg.ShowDialog() == true)
            {
                OutputFilename = dlg.FileName;
            }
        }
        private void browseEvolution1dPathExecute(object param)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Csv file (*.csv)|*.csv";
            var project = WindowManager.CurrentInstance.CurrentProject;
            if (project != null)
                dlg.InitialDirectory = project.ProjectDirectory;
            if (dlg.ShowDialog() == true)
            {
                // Only the file name is kept. The chosen folder is dropped because the CSV always
                // goes next to the report.
                Evolution1dFilename = Path.GetFileName(dlg.FileName);
            }
        }

        private void addOutputDataItemExecute(object param)
        {
            // The new item receives the current titles, just as DeserializeFrom passes the titles
            // loaded so far.
            var outputDataItem = new ReportOutputDataItem(this.AvailableOutputItems.Select(i => i.Title), this);
            this.AvailableOutputItems.Add(outputDataItem);
            this.SelectedOutputItem = outputDataItem;

            OnPropertyChanged("IsEnabledDataRequestVM");
        }

        private void removeOutputDataItemExecute(object param)
        {
            // After a removal the selection stays at the same index, or moves to the new last item
            // when the last one was removed, or becomes null when the list is empty.
            int index = this.AvailableOutputItems.IndexOf(this.SelectedOutputItem);
            if (index > -1)
                this.AvailableOutputItems.RemoveAt(index);

            // For example, removing b from [a, b, c] keeps index 1 and selects c. Removing c from
            // [a, c] then finds the index equal to the new count and selects a.
            if (index == this.AvailableOutputItems.Count)
                this.SelectedOutputItem = this.AvailableOutputItems.LastOrDefault();
            else
                this.SelectedOutputItem = this.AvailableOutputItems[index];

            OnPropertyChanged("IsEnabledDataRequestVM");
        }

        private bool removeOutputDataItemCanExecute(object param)
        {
            return this.SelectedOutputItem != null;
        }

        /// <summary>
        /// Turns all eight section flags on. WriteInputParameters itself is left as it is.
        /// </summary>
        private void allInputParametersExecute(object param)
        {
            WriteMaterials = true;
            WriteArcLengthParams = true;
            WriteConvergenceCriteria = true;
            WriteEigenValuesCharacteristics = true;
            WriteFatigueData = true;
            WriteFeModelCharacteristics = true;
            WriteLineSearchParams = true;
            WriteSolutionCharacteristics = true;
        }

        /// <summary>
        /// Turns all eight section flags off, again leaving WriteInputParameters unchanged.
        /// </summary>
        private void noneInputParametersExecute(object param)
        {
            WriteMaterials = false;
            WriteArcLengthParams = false;
            WriteConvergenceCriteria = false;
            WriteEigenValuesCharacteristics = false;
            WriteFatigueData = false;
            WriteFeModelCharacteristics = false;
            WriteLineSearchParams = false;
            WriteSolutionCharacteristics = false;
        }
        #endregion Commands Methods

        /// <summary>
        /// Writes the static defaults. A custom top width is saved only when auto width is off.
        /// </summary>
        public static void Serialize(XmlWriter writer)
        {
            // Writes only the static defaults, so settings changed in an open dialog are included
            // only after OK has saved them.
            writer.WriteStartElement("ReportSettings");

            // BasicInformation is omitted when neither value was entered.
            if (ReportCreatorViewModel.defaultCompanyName != null || ReportCreatorViewModel.defaultAnalysisNote != null)
            {
                writer.WriteStartElement("BasicInformation");
                if (ReportCreatorViewModel.defaultCompanyName != null)
                    writer.WriteAttributeString("CompanyName", ReportCreatorViewModel.defaultCompanyName);
                if (ReportCreatorViewModel.defaultAnalysisNote != null)
                    writer.WriteAttributeString("AnalysisNote", ReportCreatorViewModel.defaultAnalysisNote);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("InputParameters");
            // bool.ToString writes True or False, which the XAttribute bool cast in
            // DeserializeFrom reads back.
            writer.WriteAttributeString("IsEnabled", ReportCreatorViewModel.defaultWriteInputParameters.ToString());
            writer.WriteAttributeString("FEModelCharacteristics", ReportCreatorViewModel.defaultWriteFeModelCharacteristics.ToString());
            writer.WriteAttributeString("SolutionCharacteristics", ReportCreatorViewModel.defaultWriteSolutionCharacteristics.ToString());
            writer.WriteAttributeString("EigenValuesCharacteristics", ReportCreatorViewModel.defaultWriteEigenValuesCharacteristics.ToString());
            writer.WriteAttributeString("ArcLengthParams", ReportCreatorViewModel.defaultWriteArcLengthParams.ToString());
            writer.WriteAttributeString("LineSearchParams", ReportCreatorViewModel.defaultWriteLineSearchParams.ToString());
            writer.WriteAttributeString("ConvergenceCriteria", ReportCreatorViewModel.defaultWriteConvergenceCriteria.ToString());
            writer.WriteAttributeString("Materials", ReportCreatorViewModel.defaultWriteMaterials.ToString());
            writer.WriteAttributeString("FatigueData", ReportCreatorViewModel.defaultWriteFatigueData.ToString());
            writer.WriteEndElement(); // InputParameters

            // OutputData is written only when defaults exist. Otherwise a later load keeps the
            // item defaults it already has.
            if (ReportCreatorViewModel.defaultOutputItems != null)
            {
                writer.WriteStartElement("OutputData");
                writer.WriteAttributeString("IsEnabled", ReportCreatorViewModel.defaultWriteOutputData.ToString());

                foreach (var o in ReportCreatorViewModel.defaultOutputItems)
                {
                    writer.WriteStartElement("OutputDataItem");
                    writer.WriteAttributeString("Title", o.Title);
                    writer.WriteAttributeString("IsEnabled", o.IsEnabled.ToString());
                    // Only the selected item gets IsSelected, and on load a missing attribute
                    // reads as false.
                    if (o == ReportCreatorViewModel.defaultSelectedOutputItem)
                        writer.WriteAttributeString("IsSelected", true.ToString());
                    // Each item's data-request model writes its own content inside OutputDataItem,
                    // and DeserializeFrom hands the same element back to it.
                    o.DataRequestVM.Serialize(writer);
                    writer.WriteEndElement(); //OutputDataItem
                }

                writer.WriteEndElement(); // OutputData
            }

            // The top-image settings are stored under IntroduceImages, the element name
            // DeserializeFrom reads them from.
            writer.WriteStartElement("IntroduceImages");
            writer.WriteAttributeString("IsEnabled", ReportCreatorViewModel.defaultWriteTopImages.ToString());
            // Either IsAutoImageWidth or ImageWidth is written. Deserialization therefore leaves
            // whichever one is absent at its previous value.
            if (ReportCreatorViewModel.defaultIsAutoTopImageWidth)
                writer.WriteAttributeString("IsAutoImageWidth", ReportCreatorViewModel.defaultIsAutoTopImageWidth.ToString());
            else
                writer.WriteAttributeString("ImageWidth", ReportCreatorViewModel.defaultTopImageWidth.ToString());
            writer.WriteAttributeString("ImageHeight", ReportCreatorViewModel.defaultTopImageHeight.ToString());

            // The structure and diagram lists are written as children, so deserializeStructures
            // and deserializeDiagrams look for them inside this element.
            serializeStructures(writer, ReportCreatorViewModel.defaultTopStructureDisplays);
            serializeDiagrams(writer, ReportCreatorViewModel.defaultTopDiagramDisplays, ReportCreatorViewModel.defaultSelectedTopDiagramDisplayType);

            writer.WriteEndElement(); // TopImages

            // Step image settings mirror the top ones and are written under StepImages.
            writer.WriteStartElement("StepImages");
            writer.WriteAttributeString("IsEnabled", ReportCreatorViewModel.defaultWriteStepImages.ToString());
            if (ReportCreatorViewModel.defaultIsAutoStepImageWidth)
                writer.WriteAttributeString("IsAutoImageWidth", ReportCreatorViewModel.defaultIsAutoStepImageWidth.ToString());
            else
                writer.WriteAttributeString("ImageWidth", ReportCreatorViewModel.defaultStepImageWidth.ToString());
            writer.WriteAttributeString("ImageHeight", ReportCreatorViewModel.defaultStepImageHeight.ToString());

            serializeStructures(writer, ReportCreatorViewModel.defaultStepStructureDisplays);
            serializeDiagrams(writer, ReportCreatorViewModel.defaultStepDiagramDisplays, ReportCreatorViewModel.defaultSelectedStepDiagramDisplayType);
            
            writer.WriteEndElement(); // StepImages

            // Only the three evolution switches are stored. Which cut planes are enabled is not
            // written.
            writer.WriteStartElement("Evolutions1d");
            writer.WriteAttributeString("IsEnabled", ReportCreatorViewModel.defaultWriteEvolution1d.ToString());
            writer.WriteAttributeString("WriteToReport", ReportCreatorViewModel.defaultWriteEvolution1dToReport.ToString());
            writer.WriteAttributeString("WriteToCSV", ReportCreatorViewModel.defaultWriteEvolution1dToCSV.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement(); // ReportSettings
        }

        /// <summary>
        /// A null list writes nothing, so a later load leaves that default as it was.
        /// </summary>
        private static void serializeStructures(XmlWriter writer, List<ReportStructureDisplay> structureDisplays)
        {
            if (structureDisplays != null)
            {
                writer.WriteStartElement("Structures");
                foreach (var sd in structureDisplays)
                {
                    writer.WriteStartElement("Structure");
                    // Windows are matched by Name when loading, and entries whose window no longer
                    // exists are dropped.
                    writer.WriteAttributeString("Name", sd.StructureWindow.Name);
                    writer.WriteAttributeString("IsEnabled", sd.IsEnabled.ToString());
                    writer.WriteEndElement(); // structure
                }
                writer.WriteEndElement(); // Structures
            }
        }
        /// <summary>
        /// Any Structures element replaces the list through ref, even when none of its entries
        /// match an open window, so the list can come back empty.
        /// </summary>
        private static void deserializeStructures(XElement element, ref List<ReportStructureDisplay> structureDisplays)
        {
            XAttribute xAtt;
            var ss = element.Element("Structures");
            if (ss != null)
            {
                structureDisplays = new List<ReportStructureDisplay>();
                foreach (var el in ss.Elements("Structure"))
                {
                    string name = null;
                    xAtt = el.Attribute("Name");
                    if (xAtt != null)
                        name = xAtt.Value;
                    bool isEnabled = false;
                    xAtt = el.Attribute("IsEnabled");
                    // A missing IsEnabled reads as false.
                    if (xAtt != null)
                        isEnabled = (bool)xAtt;

                    if (name != null)
                    {
                        // Windows are matched by Name only. When several windows share a name, the
                        // first one wins.
                        var sw = WindowManager.CurrentInstance.StructureWindows.FirstOrDefault(s => s.Name == name);
                        if (sw != null)
                        {
                            var display = new ReportStructureDisplay(sw);
                            display.IsEnabled = isEnabled;

                            structureDisplays.Add(display);
                        }
                    }
                }
            }
        }

        private static void serializeDiagrams(XmlWriter writer, List<ReportDiagramDisplay> diagramDisplays, DiagramDisplayType selectedDisplayType)
        {
            if (diagramDisplays != null)
            {
                writer.WriteStartElement("Diagrams");
                // The display type is written even when the list holds no diagrams.
                writer.WriteAttributeString("DisplayType", selectedDisplayType.ToString());
                // A display whose diagram has no open window is left out: its name would find no window on Open.
                foreach (var dd in diagramDisplays.Where(d => d.DiagramWindow != null))
                {
                    writer.WriteStartElement("Diagram");
                    writer.WriteAttributeString("Name", dd.DiagramWindow.Name);
                    writer.WriteAttributeString("IsEnabled", dd.IsEnabled.ToString());
                    writer.WriteEndElement(); //Diagram
                }
                writer.WriteEndElement(); // Diagrams
            }
        }
        private static void deserializeDiagrams(XElement element, ref List<ReportDiagramDisplay> diagramDisplays, ref DiagramDisplayType selectedDisplayType, ReportCreatorViewModel viewModel)
        {
            XAttribute xAtt;

            var ss = element.Element("Diagrams");
            if (ss != null)
            {
                xAtt = ss.Attribute("DisplayType");
                DiagramDisplayType dtType;
                // A missing or unknown DisplayType keeps the previous type.
                if (xAtt != null && Enum.TryParse<DiagramDisplayType>(xAtt.Value, out dtType))
                    selectedDisplayType = dtType;

                diagramDisplays = new List<ReportDiagramDisplay>();
                foreach (var el in ss.Elements("Diagram"))
                {
                    string name = null;
                    xAtt = el.Attribute("Name");
                    if (xAtt != null)
                        name = xAtt.Value;
                    bool isEnabled = false;
                    xAtt = el.Attribute("IsEnabled");
                    if (xAtt != null)
                        isEnabled = (bool)xAtt;

                    if (name != null)
                    {
                        // Windows are matched by name as for structures. The display wraps the
                        // window's diagram and is created with the given view model.
                        var dw = WindowManager.CurrentInstance.DiagramWindows.FirstOrDefault(s => s.Name == name);
                        if (dw != null)
                        {
                            var display = new ReportDiagramDisplay(dw.Diagram, viewModel, false);
                            display.IsEnabled = isEnabled;

                            diagramDisplays.Add(display);
                        }
                    }
                }
            }
        }

        private static bool wasDeserialized = false;
        /// <summary>
        /// Fills only the static defaults. Any element or attribute that is absent keeps its
        /// previous value.
        /// </summary>
        public static void DeserializeFrom(System.Xml.Linq.XElement element, object viewModel)
        {
            XAttribute xAtt;

            var bi = element.Element("BasicInformation");
            if (bi != null)
            {
                xAtt = bi.Attribute("CompanyName");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultCompanyName = xAtt.Value;

                xAtt = bi.Attribute("AnalysisNote");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultAnalysisNote = xAtt.Value;
            }

            var ip = element.Element("InputParameters");
            if (ip != null)
            {
                xAtt = ip.Attribute("IsEnabled");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteInputParameters = (bool)xAtt;

                xAtt = ip.Attribute("FEModelCharacteristics");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteFeModelCharacteristics = (bool)xAtt;

                xAtt = ip.Attribute("SolutionCharacteristics");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteSolutionCharacteristics = (bool)xAtt;

                xAtt = ip.Attribute("EigenValuesCharacteristics");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteEigenValuesCharacteristics = (bool)xAtt;

                xAtt = ip.Attribute("ArcLengthParams");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteArcLengthParams = (bool)xAtt;

                xAtt = ip.Attribute("LineSearchParams");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteLineSearchParams = (bool)xAtt;

                xAtt = ip.Attribute("ConvergenceCriteria");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteConvergenceCriteria = (bool)xAtt;

                xAtt = ip.Attribute("Materials");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteMaterials = (bool)xAtt;

                xAtt = ip.Attribute("FatigueData");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteFatigueData = (bool)xAtt;
            }

            var od = element.Element("OutputData");
            if (od != null)
            {
                xAtt = od.Attribute("IsEnabled");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteOutputData = (bool)xAtt;

                // An OutputData element always replaces the whole item list, even when it holds no
                // items.
                ReportCreatorViewModel.defaultOutputItems = new List<ReportOutputDataItem>();
                foreach (var el in od.Elements("OutputDataItem"))
                {
                    string title = null;
                    bool itemIsEnabled = false;
                    bool itemIsSelected = false;

                    xAtt = el.Attribute("Title");
                    if (xAtt != null)
                        title = xAtt.Value;

                    xAtt = el.Attribute("IsEnabled");
                    if (xAtt != null)
                        itemIsEnabled = (bool)xAtt;

                    xAtt = el.Attribute("IsSelected");
                    if (xAtt != null)
                        itemIsSelected = (bool)xAtt;

                    // Items without a Title are skipped.
                    if (title != null)
                    {
                        // Each new item receives the titles loaded so far, just as
                        // addOutputDataItemExecute passes the current titles.
                        var oi = new ReportOutputDataItem(ReportCreatorViewModel.defaultOutputItems.Select(i => i.Title), viewModel as ReportCreatorViewModel) 
                                    { Title = title, IsEnabled = itemIsEnabled };
                        oi.DataRequestVM.DeserializeFrom(el);
                        // The report parses output as semicolon-separated text, so CSV format is
                        // forced whatever the saved setting.
                        oi.DataRequestVM.IsCheckedCSVFormat = true; // Report needs CSV format
                        
                        ReportCreatorViewModel.defaultOutputItems.Add(oi);

                        // The item marked IsSelected wins. Otherwise the first loaded item becomes
                        // selected.
                        if (itemIsSelected || ReportCreatorViewModel.defaultSelectedOutputItem == null)
                            ReportCreatorViewModel.defaultSelectedOutputItem = oi;
                    }
                }
            }

            var it = element.Element("IntroduceImages");
            if (it != null)
            {
                xAtt = it.Attribute("IsEnabled");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteTopImages = (bool)xAtt;

                // Both width attributes are read when present. Serialize writes only one of them,
                // so the other keeps its previous value.
                xAtt = it.Attribute("IsAutoImageWidth");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultIsAutoTopImageWidth = (bool)xAtt;

                xAtt = it.Attribute("ImageWidth");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultTopImageWidth = (int)xAtt;

                xAtt = it.Attribute("ImageHeight");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultTopImageHeight = (int)xAtt;

                // The display lists are matched against the windows open now.
                // initDefaultCollections may rebuild them later if the open windows differ.
                deserializeStructures(it, ref defaultTopStructureDisplays);
                deserializeDiagrams(it, ref defaultTopDiagramDisplays, ref defaultSelectedTopDiagramDisplayType, viewModel as ReportCreatorViewModel);
            }

            // Step image settings are read the same way as the top ones, into the step defaults.
            var si = element.Element("StepImages");
            if (si != null)
            {
                xAtt = si.Attribute("IsEnabled");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteStepImages = (bool)xAtt;

                xAtt = si.Attribute("IsAutoImageWidth");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultIsAutoStepImageWidth = (bool)xAtt;

                xAtt = si.Attribute("ImageWidth");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultStepImageWidth = (int)xAtt;

                xAtt = si.Attribute("ImageHeight");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultStepImageHeight = (int)xAtt;

                deserializeStructures(si, ref defaultStepStructureDisplays);
                deserializeDiagrams(si, ref defaultStepDiagramDisplays, ref defaultSelectedStepDiagramDisplayType, viewModel as ReportCreatorViewModel);
            }

            var e1d = element.Element("Evolutions1d");
            if (e1d != null)
            {
                xAtt = e1d.Attribute("IsEnabled");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteEvolution1d = (bool)xAtt;

                xAtt = e1d.Attribute("WriteToReport");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteEvolution1dToReport = (bool)xAtt;

                xAtt = e1d.Attribute("WriteToCSV");
                if (xAtt != null)
                    ReportCreatorViewModel.defaultWriteEvolution1dToCSV = (bool)xAtt;
            }

        }

        /// <summary>
        /// Returns the diagram point index for a step. This is the count of previous iterations
        /// when every iteration is tracked, otherwise the step number, and one less for a
        /// not-converged or ambivalent step. Step 5 tracked by steps and not converged gives 4.
        /// </summary>
        public static int GetIndexOfHighlightedPoint(AnalysisStep step, TrackingOptions monitorType)
        {
            // The starting value of -1 is overwritten in both branches.
            int numberOfPreviousIterations = -1;
            if (monitorType == TrackingOptions.EachIteration)
            {
                // Under EachIteration the index comes from
                // Analysis.Current.GetNumberOfPreviousIterations for this step.
                numberOfPreviousIterations = Analysis.Current.GetNumberOfPreviousIterations(step);
            }
            else
            {
                numberOfPreviousIterations = step.Number;
            }
            // Only the Interrupted and Analysing states lower the index by one.
            if (step.State == AnalysisStepState.Interrupted || step.State == AnalysisStepState.Analysing)
                numberOfPreviousIterations--;
            return numberOfPreviousIterations;
        }
    }

}
