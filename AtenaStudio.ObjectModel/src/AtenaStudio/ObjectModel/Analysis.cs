/*
 * Tracks one analysis session. It wraps a kernel Execution and receives its status, progress,
 * finish and error events. Each event is forwarded to the UI dispatcher and turned into
 * AnalysisStep entries, iteration counts and the public events below. It also keeps the output
 * monitors and an active step, whose model is loaded and activated before the monitors are
 * refreshed. One instance at a time lives in Current: it is replaced through CreateNewFromProject
 * and run with Start. For post-processing, the step list is rebuilt from numbered result files
 * whose embedded guid matches the project's.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Represents one analysis process (steps, monitors, etc.).
    /// 
    /// This class handles calls to core and it is up to UI to map results into representation.
    /// Monitor and finite element model classes are dependent on core and have quite strict rules for calls among each other.
    /// It might be confusing that calling one method on finite element model would affect some members of this class (e.g. ActiveStep).
    /// Beware that this is done because core functions now are called via events invoked by core. This is weird and ideally should be changed.
    /// </summary>
    public class Analysis : IDisposable
    {
        #region AtenaModule

        /// <summary>
        /// Global module setting shared by every instance; GetCurrentAtenaModelNameString and the
        /// naming of time monitors in UpdateMonitors read it, while Start uses the project's own
        /// ProjectType instead.
        /// </summary>
        public static AtenaModule AtenaModule { get; set; }

        /// <summary>
        /// Maps a module to the model name passed to the kernel; any value without its own case
        /// falls back to the statics name.
        /// </summary>
        public static string GetAtenaModelNameString(AtenaModule module)
        {
            switch (module)
            {
                case AtenaModule.Statics:
                    return "CCStructures";
                case ObjectModel.AtenaModule.Dynamics:
                    return "CCStructuresDynamic";
                case ObjectModel.AtenaModule.Transport:
                    return "CCStructuresTransport";
                case ObjectModel.AtenaModule.Creep:
                    return "CCStructuresCreep";
                default:
                    return "CCStructures";
            }
        }

        /// <summary>
        /// Inverse of GetAtenaModelNameString, e.g. "CCStructuresCreep" gives Creep; an
        /// unrecognised string, or null (which matches no case and goes to default), gives Statics.
        /// </summary>
        public static AtenaModule GetAtenaModuleFromString(string atenaModel)
        {
            switch (atenaModel)
            {
                case "CCStructures":
                    return AtenaModule.Statics;
                case "CCStructuresDynamic":
                    return AtenaModule.Dynamics;
                case "CCStructuresTransport":
                    return AtenaModule.Transport;
                case "CCStructuresCreep":
                    return AtenaModule.Creep;
                default:
                    return AtenaModule.Statics;
            }
        }

        public static string GetCurrentAtenaModelNameString()
        {
            return GetAtenaModelNameString(AtenaModule);
        }

        #endregion AtenaModule

        /// <summary>
        /// Being true, RaiseEventOnUIThread uses Dispatcher.Invoke, so the kernel thread that
        /// raised an event waits until the UI-thread handler has finished, rather than queueing it
        /// with BeginInvoke.
        /// </summary>
        public static readonly bool HandleCoreEventsSynchronously = true;

        public static readonly int NumberOfDigitsToRoundingTimeValue = 3;
        /// <summary>
        /// Dictionary key that UpdateMonitors and RemoveMonitors use to find or forget the
        /// convergence monitor.
        /// </summary>
        public static readonly string ConvergenceMonitorName = "ConvergenceMonitor";
        public static readonly string ConvergenceMonitorInStepName = "ConvergenceMonitorInStep";
        /// <summary>
        /// Base names of saved step files: SaveCurrentlyComputedStep appends "." plus the
        /// four-digit step number, and a file name containing "LastInterruptedStep." is loaded as
        /// InterruptedAndSaved.
        /// </summary>
        public static readonly string LastInterruptedStepName = "LastInterruptedStep";
        public static readonly string LastAnalysedStepName = "LastAnalysedStep";

        #region Single instance management

        public static Analysis Current { get; set; }

        public static event EventHandler NewInstanceCreated;

        /// <summary>
        /// The previous instance is disposed first (its steps and execution), then subscribers are
        /// notified with a null sender so they can rebind to the new Current.
        /// </summary>
        public static void CreateNewFromProject(Project project, Dispatcher dispatcher)
        {
            if (Current != null)
            {
                Current.Dispose();
            }
            Current = new Analysis(project, dispatcher);
            if (NewInstanceCreated != null) NewInstanceCreated(null, EventArgs.Empty);
        }

        /// <summary>
        /// Parameters stay null when there is no parent project. Handlers are attached to the new
        /// execution before the start call, so events raised once it runs reach
        /// execution_StatusChanged and the others. The title is the input file name without its
        /// extension, e.g. "C:\w\beam.inp" gives "beam".
        /// </summary>
        public void Start(bool catchFPInstructs, int numberOfThreads)
        {
            var parameters = (ExecutionInpParameters)null;
            if (parentProject != null)
            {
                parameters = new ExecutionInpParameters()
                {
                    InpFile = parentProject.InpFileFullPath,
                    OutFile = parentProject.OutFileFullPath,
                    LogFile = parentProject.LogFileFullPath,
                    ErrFile = parentProject.ErrFileFullPath,
                    ModelName = GetAtenaModelNameString(parentProject.ProjectType),
                    CatchFPInstructs = catchFPInstructs,
                    NumberOfThreads = numberOfThreads
                };
            }
            execution = Execution.CreateNew(parameters);
            if (execution != null)
            {
                var param = execution.Parameters as ExecutionInpParameters;
                if (param != null) { title = Path.GetFileNameWithoutExtension(param.InpFile); }
                registerEventHandlersForStandardExecution();
            }
            // Started through Execution.Current, with monitors synchronised.
            Execution.Current.Start(/*syncMonitors*/true);
        }

        #endregion

        #region Events

        public event Action BeginStep;
        public event Action EndStep;
        public event Action BeginIteration;
        public event Action EndIteration;
        public event Action ModelCreated;
        public event Action<TaskID, TaskStatus, string> TaskChanged;
        public event Action<TaskID, int, string, string> TaskProgressChanged;
        public event Action Finished;
        public event Action FinishedThroughError;
        public event Action InterruptedByUser;
        public event Action<bool> CommandExecutionFinished;
        public event Action<ExecutionState> StateChanged;
        public event Action<string> OutputSent;
        public event Action<string> MessageSent;
        public event Action<string> ErrorSent;
        public event Action<AnalysisStep, AnalysisStep> ActiveStepChanged; //current and then previous step state
        public event Action<AnalysisStep, AnalysisStep> ActiveStepBeginChanged; //current and then previous step state
        public event Action MonitorsUpdated;
        public event Action<string, bool> ExecutionErrorOccured;

        #endregion

        /// <summary>
        /// Gates only the standard execution's LocationChanged forwarding; command executions
        /// always forward progress. Set to true in the constructor.
        /// </summary>
        private bool ReportProgressChangeFlag { get; set; }
        private Dictionary<string, OutputMonitor> monitors = new Dictionary<string, OutputMonitor>();
        /// <summary>
        /// Replaces the dictionary and drops every cached monitor reference, so the next
        /// UpdateMonitors creates fresh time monitors. It neither tells the kernel nor raises
        /// MonitorsUpdated.
        /// </summary>
        public void ResetMonitors()
        {
            monitors = new Dictionary<string, OutputMonitor>();
            convergenceMonitor = timeMonitorSteps = timeMonitorIterations = timeMonitorSeconds = timeMonitorIterationsInSteps = null;
        }
        /// <summary>
        /// Steps in order: run-time steps are appended as they start, and post-processing steps go
        /// through insertStep, which keeps Number order.
        /// </summary>
        private ObservableCollection<AnalysisStep> steps = new ObservableCollection<AnalysisStep>();

        /// <summary>
        /// Only CreateNewFromProject calls this; no execution exists until Start.
        /// </summary>
        private Analysis(Project parentProject, Dispatcher dispatcher)
        {
            this.parentProject = parentProject;
            execution = null;
            this.dispatcher = dispatcher;
            ReportProgressChangeFlag = true;
            modelWasRegisteredForThisThread = false;
            modelWasCreated = false;
            stepNestingCounter = 0;
        }

        #region Properties

        public Guid Guid { get { return guid; } }
        /// <summary>
        /// Unknown until Start has created an execution, and again after Dispose clears it.
        /// </summary>
        public ExecutionState ExecutionState
        {
            get { return execution == null ? ExecutionState.Unknown : execution.State; }
        }
        public ObservableCollection<AnalysisStep> Steps { get { return steps; } }
        public Dictionary<string, OutputMonitor> Monitors { get { return monitors; } }
        /// <summary>
        /// The last entry by position, not the largest Number.
        /// </summary>
        public AnalysisStep LastStep
        {
            get { return steps.Count > 0 ? steps[steps.Count - 1] : null; }
        }
        public AnalysisStep PreviousStep { get { return steps.Count > 1 ? steps[steps.Count - 2] : null; } }
        public int LastStepNumber
        {
            get { return LastStep == null ? 0 : LastStep.Number; }
        }
        public int LastSubStepNumber
        {
            get { return LastStep == null ? 0 : LastStep.SubStep; }
        }
        public int LastIterationNumber
        {
            // Iterations is nullable; a step without a reported iteration counts as 0.
            get { return LastStep == null ? 0 : LastStep.Iterations.GetValueOrDefault(); }
        }
        public double LastStepTime
        {
            get { return LastStep == null ? 0 : LastStep.Time; }
        }
        public OutputMonitor ConvergenceMonitor { get { return convergenceMonitor; } }
        public OutputMonitor TimeMonitorSteps { get { return timeMonitorSteps; } }
        public OutputMonitor TimeMonitorIterations { get { return timeMonitorIterations; } }
        public OutputMonitor TimeMonitorSeconds { get { return timeMonitorSeconds; } }
        public OutputMonitor TimeMonitorIterationsInSteps { get { return timeMonitorIterationsInSteps; } }
        public bool ActivateStepOnSelectImmediately { get; set; }


        // for model management in Objects section
        public AnalysisStep ActiveStep
        {
            get { return activeStep; }
            // Assigning the step that is already active does nothing, so callers that need a model
            // reload call Activate on the step directly.
            set { if (activeStep != value) { setActiveStep(value); } }
        }
        public Project ParentProject { get { return parentProject; } }

        #endregion Properties

        /// <summary>
        /// Order matters: ActiveStepBeginChanged fires while the old step is still active; the old
        /// step is deactivated before the new one is loaded (only if not in memory) and activated.
        /// Monitors are refreshed against the newly activated model. The field changes last, so
        /// ActiveStep still returns the previous step during these calls. Passing null only
        /// deactivates the old step and skips the monitor refresh.
        /// </summary>
        private void setActiveStep(AnalysisStep toActivate)
        {
            AnalysisStep prev = activeStep;
            if (ActiveStepBeginChanged != null) ActiveStepBeginChanged(toActivate, prev);
            if (prev != null) prev.Deactivate(false);
            if (toActivate != null && !toActivate.ModelInMemory) toActivate.LoadModel();
            if (toActivate != null)
            {
                toActivate.Activate();
                UpdateMonitors();
            }
            activeStep = toActivate;
            if (ActiveStepChanged != null) { ActiveStepChanged(activeStep, prev); }
        }

        #region Event handlers

        /// <summary>
        /// Null-checked invokers: raising an event with no subscribers does nothing.
        /// </summary>
        private static void Raise<T>(EventHandler<T> @event, object sender, T args)
            where T : EventArgs
        {
            if (@event != null) @event(sender, args);
        }
        private static void Raise(Action @event)
        {
            if (@event != null) @event();
        }
        private static void Raise<T>(Action<T> @event, T arg)
        {
            if (@event != null) @event(arg);
        }
        private static void Raise<T, U>(Action<T, U> @event, T arg1, U arg2)
        {
            if (@event != null) @event(arg1, arg2);
        }
        private static void Raise<T, U, V>(Action<T, U, V> @event, T arg1, U arg2, V arg3)
        {
            if (@event != null) @event(arg1, arg2, arg3);
        }

        /// <summary>
        /// It is important to realize that this event handler continues to serve the execution session even after the analysis is finished (e.g. in Wrap(...) method).
        /// </summary>
        private void execution_StatusChanged(object sender, ExecutionStatusArgs args)
        {
            // Done once per instance, on the thread running this handler (the dispatcher's, as
            // events arrive through RaiseEventOnUIThread).
            if (!modelWasRegisteredForThisThread) { RegisterModelForThisThread(); }

            if (!string.IsNullOrEmpty(args.Output) && OutputSent != null)
            {
                OutputSent(args.Output);
            }
            if (!string.IsNullOrEmpty(args.Message) && MessageSent != null)
            {
                MessageSent(args.Message);
            }
            if (!string.IsNullOrEmpty(args.Error) && ErrorSent != null)
            {
                ErrorSent(args.Error);
            }

            // A Started step whose number equals the last step's is treated as nested: SubStep is
            // incremented and so is the nesting counter. Any other number appends a new Analysing
            // step and resets the counter. E.g. start 3, start 3 (counter 1), finish (counter 0,
            // still Analysing), finish (Analysed).
            if (args.TaskStatus == TaskStatus.Started)
            {
                switch (args.TaskID)
                {
                    case TaskID.AnalysisStep:
                        if (LastStep != null && LastStepNumber == args.ItemNumber)
                        {
                            LastStep.SubStep++;
                            LastStep.Time = args.CurrentTime;
                            stepNestingCounter++;
                            Raise(BeginStep);
                        }
                        else
                        {
                            var newStep = new AnalysisStep(args.ItemNumber) { Time = args.CurrentTime, State = AnalysisStepState.Analysing };
                            steps.Add(newStep);
                            stepNestingCounter = 0;
                            Raise(BeginStep);
                        }
                        // Runs on the first Started step of this instance: the analysis guid is
                        // read from the new model, and the static Project.ExecutionInProcess flag
                        // is set before ModelCreated fires.
                        if (!modelWasCreated)//only for the first step
                        {
                            readAnalysisGuidFromModel();
                            Project.ExecutionInProcess = true;
                            Raise(ModelCreated);
                            modelWasCreated = true;
                        }
                        break;
                    // Requires an AnalysisStep start to have come first, since LastStep is
                    // dereferenced without a check.
                    case TaskID.IterationStep:
                        LastStep.Iterations = args.ItemNumber;
                        LastStep.Time = args.CurrentTime;
                        Raise(BeginIteration);
                        break;
                }
            }
            else if (args.TaskStatus == TaskStatus.Finished)
            {
                switch (args.TaskID)
                {
                    case TaskID.AnalysisStep:
                        // Only the outermost finish marks the step Analysed; inner finishes just
                        // close one nesting level.
                        if (stepNestingCounter == 0)
                        {
                            LastStep.State = AnalysisStepState.Analysed;
                        }
                        else
                        {
                            stepNestingCounter--;
                        }
                        Raise(EndStep);
                        break;
                    case TaskID.IterationStep:
                        // Monitors are refreshed before EndIteration so its listeners read the new
                        // iteration's values.
                        UpdateMonitors();
                        Raise(EndIteration);
                        break;
                }
            }

            // Raised for every status event, including task IDs and statuses not handled above.
            Raise(TaskChanged, args.TaskID, args.TaskStatus, args.TaskNote);
        }

        public void RegisterModelForThisThread()
        {
            Execution.SetGlobalFEModelPointerForCallingThread();
            modelWasRegisteredForThisThread = true;
        }

        private void execution_LocationChanged(object sender, ExecutionLocationArgs args)
        {
            if (TaskProgressChanged != null) TaskProgressChanged(args.TaskID, args.Location, args.Text1, args.Text2);
        }

        private void readAnalysisGuidFromModel()
        {
            if (execution != null) { guid = execution.GetGuidOfCurrentFEModel(); }
        }

        /// <summary>
        /// The handler is invoked dynamically on the dispatcher, so args must match its parameter
        /// list in number and type; a null handler is skipped.
        /// </summary>
        private void RaiseEventOnUIThread(Delegate handler, params object[] args)
        {
            if (handler != null)
            {
                if (HandleCoreEventsSynchronously)
                {
                    dispatcher.Invoke(handler, args);
                }
                else
                {
                    dispatcher.BeginInvoke(handler, args);
                }
            }
        }

        private void execution_Finished(object sender, EventArgs e)
        {
            // KeepOnGoing returns without any event. CommandBreak raises InterruptedByUser but
            // leaves the last step's state as it is. BreakInFirstRound and the floating-point
            // exception also mark it Interrupted, which decides the LastInterruptedStep file name
            // in SaveCurrentlyComputedStep.
            switch (execution.StopMethod)
            {
                case StopExecutionMethod.KeepOnGoing:
                    return;
                case StopExecutionMethod.CommandBreak:
                    if (InterruptedByUser != null)
                        InterruptedByUser();
                    break;
                case StopExecutionMethod.BreakInFirstRound:
                case StopExecutionMethod.ExceptionFPInstruct:
                    if (LastStep != null) LastStep.State = AnalysisStepState.Interrupted;
                    if (InterruptedByUser != null) InterruptedByUser();
                    break;
                case StopExecutionMethod.Normally:
                    // A normal stop can still carry an error; then the last step is marked
                    // Interrupted and FinishedThroughError fires instead of Finished.
                    if (execution.FinishedThroughError)
                    {
                        if (LastStep != null) LastStep.State = AnalysisStepState.Interrupted;
                        Raise(FinishedThroughError);
                    }
                    else
                    {
                        Raise(Finished);
                    }
                    break;
            }
        }

        private void command_Finished(bool success)
        {
            if (CommandExecutionFinished != null) CommandExecutionFinished(success);
        }

        #endregion Event handlers

        /// <summary>
        /// Inserts before the first step with a larger Number, so equal numbers go after existing
        /// ones. E.g. numbers 1,3,5 plus 4 gives 1,3,4,5; adding 6 appends.
        /// </summary>
        private void insertStep(AnalysisStep step)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                if (steps[i].Number > step.Number)
                {
                    steps.Insert(i, step);
                    return;
                }
            }
            steps.Add(step);
        }

        #region Execution management
        /// <summary>
        /// Kernel events arrive on the kernel's thread; each lambda hands the work to
        /// RaiseEventOnUIThread so the handlers run on the dispatcher.
        /// </summary>
        private void registerEventHandlersForStandardExecution()
        {
            #region Local event handlers
            //for the following events, the exe called has ran longer than this life scope, so wrappers are necessary
            EventHandler<ExecutionStatusArgs> statusChanged = execution_StatusChanged;
            EventHandler<ExecutionLocationArgs> locationChanged = execution_LocationChanged;
            EventHandler finished = execution_Finished;
            Action<string, bool> errorOccured = (text, isUrgent) =>
            {
                if (ExecutionErrorOccured != null) ExecutionErrorOccured(text, isUrgent);
            };
            #endregion Local event handlers
            execution.StatusChanged += (s, e) => RaiseEventOnUIThread(statusChanged, s, e);
            execution.LocationChanged += (s, e) =>
            {
                if (ReportProgressChangeFlag)
                    RaiseEventOnUIThread(locationChanged, s, e);
            };
            execution.Finished += (s, e) => RaiseEventOnUIThread(finished, s, e);
            // The state is read from the execution field when the kernel raises the event, on its
            // thread, and only that value is sent to the dispatcher.
            execution.StateChanged += (s, e) => RaiseEventOnUIThread(StateChanged, execution.State);
            execution.ErrorOccured += (errorMessage, isUrgent) => RaiseEventOnUIThread(errorOccured, errorMessage, isUrgent);
        }

        /// <summary>
        /// Command executions share execution_StatusChanged with the standard run, so any step or
        /// iteration tasks they report update steps the same way. Finish is reported as success
        /// when the execution did not finish through an error, with no stop-method handling.
        /// </summary>
        private void registerEventHandlersForCommandExecution(Execution exe)
        {
            #region Local event handlers
            EventHandler<ExecutionStatusArgs> statusChanged = execution_StatusChanged;
            EventHandler<ExecutionLocationArgs> locationChanged = execution_LocationChanged;
            Action<bool> finished = command_Finished;
            #endregion Local event handlers
            exe.StatusChanged += (s, e) => RaiseEventOnUIThread(statusChanged, s, e);
            exe.LocationChanged += (s, e) => RaiseEventOnUIThread(locationChanged, s, e);
            exe.Finished += (s, e) => RaiseEventOnUIThread(finished, !exe.FinishedThroughError);
        }

        /// <summary>
        /// Runs one output command on the kernel, on the given step's model, else on the active
        /// step's; the end comes through CommandExecutionFinished, with false when no step model
        /// is loaded (queued on the dispatcher, so it comes after the caller has opened its progress window). saveToDB asks the kernel to keep the
        /// command's results (replacing earlier ones); the execution parameters carry no such
        /// field, so it is not passed on. Without newThread the command runs on the caller's
        /// thread, so its output is written when the call returns.
        /// </summary>
        public void ExecuteOutputCommand(string outputCommand, bool catchFPInstructs, bool saveToDB = false, FEModelCache feModelCache = null, bool newThread = true)
        {
            // An explicit model cache wins over the active step's one.
            var parameters = new ExecutionCommandParameters()
            {
                OutputCommand = outputCommand,
                CurrentStepFEModel = feModelCache ?? (ActiveStep != null ? ActiveStep.FEModelCache : null),
                CatchFPInstructs = catchFPInstructs
            };
            // Without a loaded step model there is nothing to run the command on: it fails.
            if (parameters.CurrentStepFEModel == null)
            {
                dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<bool>(command_Finished), false);
                return;
            }
            Execution exe = Execution.CreateNew(parameters);
            if (exe != null)
            {
                registerEventHandlersForCommandExecution(exe);
                exe.Start(newThread);
            }
        }

        /// <summary>
        /// The standard run's execution only. Command executions are not stored here; their
        /// handlers hold the only references shown.
        /// </summary>
        private Execution execution;

        #endregion

        #region Monitors

        /// <summary>
        /// Deferred queries: the filter runs when enumerated, over the dictionary that was current
        /// at call time, so a later ResetMonitors is not seen.
        /// </summary>
        public IEnumerable<OutputMonitorComponent> GetIterationsMonitorComponents()
        {
            return monitors.Values
                 .Where(m => m.MonitorEachIteration)
                 .SelectMany(m => m.Components);
        }

        public IEnumerable<OutputMonitorComponent> GetStepsMonitorComponents()
        {
            return monitors.Values
                .Where(m => !m.MonitorEachIteration)
                .SelectMany(m => m.Components);
        }

        public IEnumerable<OutputMonitorComponent> GetAllMonitorComponents()
        {
            return monitors.Values.SelectMany(m => m.Components);
        }

        /// <summary>
        /// Excludes only the step and iteration time monitors; the seconds and iterations-in-steps
        /// monitors stay included.
        /// </summary>
        public IEnumerable<OutputMonitorComponent> GetAllMonitorComponentsWithoutTime()
        {
            return monitors.Values
                 .Where(m => m != timeMonitorIterations && m != timeMonitorSteps)
                 .SelectMany(m => m.Components);
        }

        public IEnumerable<OutputMonitorComponent> GetIterationsMonitorComponentsWithoutTime()
        {
            return monitors.Values
                 .Where(m => m.MonitorEachIteration && m != timeMonitorIterations)
                 .SelectMany(m => m.Components);
        }

        public IEnumerable<OutputMonitorComponent> GetStepsMonitorComponentsWithoutTime()
        {
            return monitors.Values
                .Where(m => !m.MonitorEachIteration && m != timeMonitorSteps)
                .SelectMany(m => m.Components);
        }

        /// <summary>
        /// The time monitors are created lazily and stored under their names, so later calls reuse
        /// them. The kernel then updates the whole dictionary, and the convergence monitor is
        /// looked up again by name afterwards.
        /// </summary>
        public void UpdateMonitors()
        {
            #region Created to cache buttons
            if (timeMonitorSteps == null)
            {
                timeMonitorSteps = new OutputMonitor("Step");
                timeMonitorSteps.MonitorEachIteration = false; // this is default state
                monitors[timeMonitorSteps.Name] = timeMonitorSteps;
            }
            // In Statics the iteration monitor takes "Step / Iteration" and no iterations-in-steps
            // monitor is made. Elsewhere it is "Time / Iteration" and the extra monitor takes
            // "Step / Iteration", so the dictionary keys never collide. Names are fixed at
            // creation, so a later change of AtenaModule keeps them until ResetMonitors.
            if (timeMonitorIterations == null)
            {
                // Corrected to: "Step / Iteration" in CCS - "Time / Iteration" in AnaCon
                if (AtenaModule == AtenaModule.Statics)
                    timeMonitorIterations = new OutputMonitor("Step / Iteration");
                else
                    timeMonitorIterations = new OutputMonitor("Time / Iteration");
                timeMonitorIterations.MonitorEachIteration = true;
                monitors[timeMonitorIterations.Name] = timeMonitorIterations;
            }
            if (timeMonitorSeconds == null)
            {
                timeMonitorSeconds = new OutputMonitor("Time");
                timeMonitorSeconds.MonitorEachIteration = false;
                monitors[timeMonitorSeconds.Name] = timeMonitorSeconds;
            }
            if (timeMonitorIterationsInSteps == null && AtenaModule != AtenaModule.Statics)
            {
                timeMonitorIterationsInSteps = new OutputMonitor("Step / Iteration");
                timeMonitorIterationsInSteps.MonitorEachIteration = true;
                monitors[timeMonitorIterationsInSteps.Name] = timeMonitorIterationsInSteps;
            }
            #endregion
            Execution.UpdateMonitors(monitors, timeMonitorSteps, timeMonitorIterations, timeMonitorSeconds, timeMonitorIterationsInSteps);
            OutputMonitor convergence;
            if (monitors.TryGetValue(ConvergenceMonitorName, out convergence))
            {
                convergenceMonitor = convergence;
            }
            else
            {
                convergenceMonitor = null;
            }

            if (MonitorsUpdated != null) RaiseEventOnUIThread(MonitorsUpdated);
        }

        /// <summary>
        /// Each monitor is removed from the kernel and from the dictionary by name. Only the
        /// convergence reference is cleared; cached time monitor fields keep their objects.
        /// </summary>
        public void RemoveMonitors(IEnumerable<OutputMonitor> monitorsToRemove)
        {
            foreach (var monitor in monitorsToRemove)
            {
                Execution.RemoveMonitor(monitor);
                monitors.Remove(monitor.Name);
                if (monitor.Name == ConvergenceMonitorName) convergenceMonitor = null;
            }
            if (MonitorsUpdated != null) RaiseEventOnUIThread(MonitorsUpdated);
        }

        private OutputMonitor convergenceMonitor;
        private OutputMonitor timeMonitorSteps;
        private OutputMonitor timeMonitorIterations;
        private OutputMonitor timeMonitorSeconds;
        private OutputMonitor timeMonitorIterationsInSteps;


        #endregion Monitors

        #region Navigation

        /// <summary>
        /// Iterates over a copy because steps is modified inside the loop. An active step that is
        /// cleared is first unset through ActiveStep, so the change events fire before its model is
        /// removed. Cleared steps are not disposed. With no exceptions given, every step is
        /// cleared.
        /// </summary>
        public void ClearAllSteps(params AnalysisStep[] except)
        {
            foreach (var s in steps.ToArray())
            {
                if (!except.Contains(s))
                {
                    if (s == ActiveStep)
                    { ActiveStep = null; }

                    s.RemoveModel(false);
                    s.Deactivate(false);
                    steps.Remove(s);
                }
            }
        }

        /// <summary>
        /// Takes the kernel's current step, copies the last tracked step's state onto it, replaces
        /// all other steps with it and activates it. It then merges in saved result files. The
        /// project's active step number is activated only if nothing is active; -1 means no
        /// preference.
        /// </summary>
        public void PrepareToPostprocess()
        {
            AnalysisStep currentStep = AnalysisStep.CreateCurrent();
            if (LastStep != null && currentStep != null) currentStep.State = LastStep.State;
            ClearAllSteps(currentStep);
            if (currentStep != null)
            {
                insertStep(currentStep);
                ActiveStep = currentStep;
            }

            loadAllAnalysisStepsForPostprocessing(currentStep, parentProject.ActiveStepNumber ?? -1);
        }

        /// <summary>
        /// Steps already saved are skipped, and so are states other than Interrupted and Analysed,
        /// which leave the name empty. E.g. interrupted step 7 goes to "&lt;project
        /// dir&gt;\LastInterruptedStep.0007". An analysed step reuses the last result file's base
        /// name, or LastAnalysedStep when there are none. D4 pads to four digits but does not cut
        /// longer numbers.
        /// </summary>
        public void SaveCurrentlyComputedStep()
        {
            AnalysisStep current = AnalysisStep.CreateCurrent();
            if (current == null) return;
            if (LastStep != null) current.State = LastStep.State;
            if (current.State == AnalysisStepState.InterruptedAndSaved
                || current.State == AnalysisStepState.AnalysedAndSaved) return;
            if (!parentProject.HasResultFiles)
            {
                parentProject.FindAllResultFilesInProjectDirectoryWithProjectGuid();
            }
            int currentStepNumber = current.Number;
            string resultFile = string.Empty;
            if (current.State == AnalysisStepState.Interrupted)
            {
                resultFile = parentProject.ProjectDirectory + @"\" + Analysis.LastInterruptedStepName + "." + currentStepNumber.ToString("D4");
            }
            else if (current.State == AnalysisStepState.Analysed)
            {
                string resultFileName = parentProject.HasResultFiles ? Path.GetFileNameWithoutExtension(parentProject.ResultFiles.Last()) : Analysis.LastAnalysedStepName;
                resultFile = parentProject.ProjectDirectory + @"\" + resultFileName + "." + currentStepNumber.ToString("D4");
            }
            if (string.IsNullOrEmpty(resultFile)) return;
            current.FEModelCache.SaveFEModelToFile(resultFile);
            // The project list is cleared after saving; getStepsForPostprocessing searches the
            // directory again whenever the project reports no result files.
            parentProject.ClearResultFiles();
        }

        public void LoadAllAnalysisSteps()
        {
            // Steps that keep their model in memory, or are active, survive; all others are
            // cleared and rebuilt from result files.
            ClearAllSteps(Steps.Where(s => s.KeepModelInMemory || s.IsActive).ToArray());
            loadAllAnalysisStepsForPostprocessing(ActiveStep, -1);
        }

        /// <summary>
        /// Searches for given result files, and if not found adds them into project temporary results.
        /// If all result files were found in existing project steps, no steps are recreated - existing ones will be used.
        /// </summary>
        public void LoadAnalysisSteps(params string[] resultFilesToLoad)
        {
            // Paths are compared in full form, so relative and absolute spellings of the same file
            // match.
            var existingResultFiles = new HashSet<string>(Steps.Where(step => step.HasResultFile).Select(step => Path.GetFullPath(step.ResultFile)));
            foreach (var resultFileToLoad in resultFilesToLoad)
            {
                var currentResultFileToLoad = Path.GetFullPath(resultFileToLoad);
                if (!existingResultFiles.Contains(currentResultFileToLoad)) //Result file to load is not there yet, so add to project
                {
                    parentProject.AddResultFile(resultFileToLoad);
                    existingResultFiles.Add(currentResultFileToLoad); //To really make sure that we don't insert the same result file twice - even if the same filename is given several times
                }
            }
            loadAllAnalysisStepsForPostprocessing(ActiveStep, -1);
        }

        /// <summary>
        /// The state comes from the file name: "LastInterruptedStep." means InterruptedAndSaved,
        /// anything else AnalysedAndSaved. A file with the currently computed step's number is
        /// merged into that step rather than inserted. Eigenvalue steps are always inserted and
        /// never reserve their number. Other numbers already present are skipped.
        /// </summary>
        private void loadAllAnalysisStepsForPostprocessing(AnalysisStep currentlyComputedStep, int stepNumberToActivateAfterLoading = -1)
        {
            //preload all steps
            var stepNumbers = new HashSet<int>(steps.Select(s => s.Number));
            // getStepsForPostprocessing is an iterator; this loop consumes it to the end, which is
            // when the project's list gets filtered.
            foreach (var item in getStepsForPostprocessing())
            {
                var newStep = new AnalysisStep(item.Key, item.Value);
                newStep.State = item.Value.Contains(LastInterruptedStepName + ".")
                    ? AnalysisStepState.InterruptedAndSaved
                    : AnalysisStepState.AnalysedAndSaved;
                if (currentlyComputedStep != null && currentlyComputedStep.Number == newStep.Number)
                {
                    updateCurrentStep(currentlyComputedStep, newStep); //merging steps done to avoid having duplicate current step
                    continue;
                }
                else
                    if (newStep.IsEigenValueStep || !stepNumbers.Contains(item.Key))
                    {
                        insertStep(newStep);
                        if (!newStep.IsEigenValueStep) stepNumbers.Add(newStep.Number);
                    }
            }
            // Only when nothing is active: a requested number greater than 0 is activated if such
            // a step exists, otherwise the last step by position.
            if (ActiveStep == null)
            {
                var selectedStep = LastStep;
                if (stepNumberToActivateAfterLoading > 0)
                {
                    var correctStep = steps.FirstOrDefault(s => s.Number == stepNumberToActivateAfterLoading);
                    if (correctStep != null) selectedStep = correctStep;
                }
                //selectedStep could still be null
                ActiveStep = selectedStep;
            }
        }

        private void updateCurrentStep(AnalysisStep currentStep, AnalysisStep savedStep)
        {
            currentStep.ResultFile = savedStep.ResultFile;
            currentStep.State = savedStep.State;
        }

        /// <summary>
        /// A file is yielded only if its extension parses as an int (".0007" gives 7, ".out" is
        /// skipped) and its guid can be read and matches the project's. If the project guid is
        /// still empty, the first readable guid is adopted by both the project and this analysis.
        /// When any file was dropped, the project's list is replaced with the accepted ones.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> getStepsForPostprocessing()
        {
            if (!parentProject.HasResultFiles)
            {
                parentProject.FindAllResultFilesInProjectDirectoryWithProjectGuid();
            }
            var resultFiles = parentProject.ResultFiles;
            var filteredFiles = new List<string>();
            int numberOfResultFiles = 0;
            foreach (string file in resultFiles)
            {
                numberOfResultFiles++;
                var extension = Path.GetExtension(file);
                if (string.IsNullOrEmpty(extension)) continue;
                int number;
                if (!int.TryParse(extension.TrimStart('.'), out number)) continue;
                Guid guid = Guid.Empty;
                if (!FEModelCache.ReadGuidFromResultFile(file, ref guid)) continue;
                if (parentProject.Guid == Guid.Empty) //project not yet computed
                    guid = parentProject.Guid = this.guid = guid; //init
                if (guid != parentProject.Guid) continue;
                filteredFiles.Add(file);
                yield return new KeyValuePair<int, string>(number, file);
            }
            if (numberOfResultFiles != filteredFiles.Count)
            {
                parentProject.SetResultFiles(filteredFiles);
            }
        }

        /// <summary>
        /// The project's result list is reduced to the active step's file. With no active step,
        /// only the list is cleared and the steps stay.
        /// </summary>
        public void ClearAllStepsExceptActive()
        {
            parentProject.ClearResultFiles();

            if (ActiveStep != null)
            {
                if (ActiveStep.HasResultFile)
                    parentProject.AddResultFile(ActiveStep.ResultFile);
                ClearAllSteps(ActiveStep);
                ActiveStep.Activate(); // force reactivate to reload fe model
            }
        }

        public void DeleteStepsExceptActive(IEnumerable<AnalysisStep> stepsToDelete)
        {
            if (stepsToDelete == null) return;
            parentProject.ClearResultFiles();
            // The active step is never deleted even if listed. E.g. steps 1,2,3 with 2 active and
            // {2,3} to delete keeps 1 and 2.
            var keepSteps = steps.Except(stepsToDelete.Except(new[] { activeStep })).ToArray();
            parentProject.AddResultFileRange(keepSteps.Where(s => s.HasResultFile).Select(s => s.ResultFile));
            ClearAllSteps(keepSteps);
            ActiveStep.Activate(); // force reactivate to reload fe model
        }

        /// <summary>
        ///  Get referential number of iteration between all iterations.
        /// </summary>
        public int GetNumberOfPreviousIterations(AnalysisStep step)
        {
            double stepNumber = 0; int numbOfPrevIter = 0;
            var timeMonitorComponent = Execution.GetTimeMonitor("noname", isIterationMonitor: true, returnSeconds: true);
            foreach (double d in timeMonitorComponent.GetValues())
            {
                if ((int)(d + 1e-10) != (int)(d - 1e-10))
                {
                    stepNumber = (int)(d + 1e-10);
                    if (stepNumber == step.Number)
                    {
                        return numbOfPrevIter;
                    }
                }
                numbOfPrevIter++;
            }
            return -1;
        }
        /// <summary>
        /// Same scan over the step time monitor, counting entries before the value that equals the
        /// step's number; -1 if absent.
        /// </summary>
        public int GetNumberOfPreviousSteps(AnalysisStep step)
        {
            double stepNumber = 0; int numbOfPrevSteps = 0;
            var timeMonitorComponent = Execution.GetTimeMonitor("noname", isIterationMonitor: false, returnSeconds: true);
            foreach (double d in timeMonitorComponent.GetValues())
            {
                if ((int)(d + 1e-10) != (int)(d - 1e-10))
                {
                    stepNumber = (int)(d + 1e-10);
                    if (stepNumber == step.Number)
                    {
                        return numbOfPrevSteps;
                    }
                }
                numbOfPrevSteps++;
            }
            return -1;
        }

        #endregion

        #region Destructors

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs at most once, guarded by disposed, and does the same work from Dispose and from the
        /// finalizer: each step is disposed and the execution is released. The step collection
        /// itself is not cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                foreach (AnalysisStep step in steps)
                {
                    step.Dispose();
                }
                if (execution != null)
                {
                    execution.Dispose();
                    execution = null;
                }
                disposed = true;
            }
        }

        private bool disposed = false;

        ~Analysis()
        {
            Dispose(disposing: false);
        }

        #endregion

        private Project parentProject;
        private Dispatcher dispatcher;
        private string title;
        /// <summary>
        /// Taken from the FE model when the first step starts, or adopted from a result file while
        /// the project guid is still empty.
        /// </summary>
        private Guid guid;
        private AnalysisStep activeStep;
        private bool modelWasRegisteredForThisThread;
        private bool modelWasCreated;
        /// <summary>
        /// Count of nested Started events open for the last step number; reset to 0 whenever a new
        /// step number starts.
        /// </summary>
        private int stepNestingCounter;
    }
}
