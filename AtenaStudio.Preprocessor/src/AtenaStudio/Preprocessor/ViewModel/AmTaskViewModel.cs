/*
 * Edits one analysis task in a dialog. It wraps the AmTask held in Model and exposes its settings
 * as bindable properties. Most setters act only when the value differs: they write the model, add
 * a TaskEditCommand script step to ScriptManager's history and raise change notifications. Two
 * view model lists, intervals and regressions, mirror Task.Intervals and Task.Regressions. The
 * add, insert, copy, delete and move commands change both lists at matching positions, renumber
 * ids and rebuild the course plot that GenerateCourseFunction derives from the active intervals
 * and their load cases. The constructor must assign Model, then load or create intervals, before
 * it builds commands, the plot and validation state, because those steps read Task and
 * SelectedIntervalVM.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
  /// <summary>
  /// TaskStatic, TaskDynamic, TaskCreep and TaskTransport are each an as-cast of Model, so each is
  /// null unless the task is of that subclass. The type-specific properties below check their cast
  /// and fall back to a fixed default, such as 0, false, an empty string or a chosen enum value, so
  /// the same view model can be bound for every analysis type without throwing on reads.
  /// </summary>
  public sealed class AmTaskViewModel : AmViewModel
  {
    #region Fields

    private AmTasksCollection _collection = DataCenter.Instance.AmTasks;
    /// <summary>
    /// Stays null while the intervals pass validation. ValidateIntervals stores the validator's
    /// message here when they fail, and OKCanExecute reads it to enable or disable OK.
    /// </summary>
    private string _errorMessage;
    /// <summary>
    /// Backing field for the selected regression row. RegressionInsertExecute reads it to choose
    /// the insert position, and the delete and add commands move it to a neighbouring or new row.
    /// </summary>
    private AmRegressionViewModel _selectedRegression;
    /// <summary>
    /// Backing field for the selected interval. Insert, copy, delete, up and down all act on it,
    /// GenerateCourseFunction takes its time unit and highlighted load case from it, and
    /// UpdateStartTimes notifies only this view model.
    /// </summary>
    private AmIntervalViewModel _selectedInterval;
    /// <summary>
    /// Created on the first GenerateCourseFunction call and then kept, so it is null only before
    /// that call. ShowPointsInCourseFunction checks for null before it pushes its flag onto this
    /// object.
    /// </summary>
    private AmFunction _function;

    #endregion

    #region Properties

    /// <summary>
    /// Derived from the restart flag. The ActivateRestartAnalysis setter raises the change for it,
    /// so this property has no notification of its own.
    /// </summary>
    public Visibility RestartVisibility
    {
      get
      {
        if (!ActivateRestartAnalysis)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    /// <summary>
    /// The manual lower-bound input is shown only when the bound is not automatic. Without a creep
    /// task RetardationTimesFromAutomatic returns true, so the input stays collapsed for the other
    /// analysis types.
    /// </summary>
    public Visibility RetardationTimesFromVisibility
    {
      get
      {
        if (!RetardationTimesFromAutomatic)
          return Visibility.Visible;
        return Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Mirrors the lower-bound rule for the upper bound. The RetardationTimesToAutomatic setter
    /// raises the change for it.
    /// </summary>
    public Visibility RetardationTimesToVisibility
    {
      get
      {
        if (!RetardationTimesToAutomatic)
          return Visibility.Visible;
        return Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Depends only on the project-wide analysis type, read at the moment of access. No setter in
    /// this view model raises a change for it.
    /// </summary>
    public Visibility CreepMaterialVisibility
    {
      get
      {
        if (PreProject.Instance.AnalysisType != AnalysisType.Creep)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    /// <summary>
    /// Both conditions must hold: the project is a creep analysis and creep materials are switched
    /// on. The ActivateCreepMaterials setter raises the change for it.
    /// </summary>
    public Visibility ApplyInCreepMaterialVisibility
    {
      get
      {
        if (PreProject.Instance.AnalysisType != AnalysisType.Creep || !ActivateCreepMaterials)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    /// <summary>
    /// ExportTransportResults reports false without a transport task, so the export fields stay
    /// collapsed for other analysis types.
    /// </summary>
    public Visibility VisibilityExport
    {
      get
      {
        if (!ExportTransportResults)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    /// <summary>
    /// The title follows the project analysis type. Any type without a case here, static for
    /// example, gives a null title.
    /// </summary>
    public string SettingsTabTitle
    {
      get
      {
        switch (PreProject.Instance.AnalysisType)
        {
          case AnalysisType.Dynamic:
          return "Dynamic Settings";

          case AnalysisType.Transport:
          return "Transport Settings";

          case AnalysisType.Creep:
          return "Creep Settings";

          default:
          return null;
        }
      }
    }

    /// <summary>
    /// Assigning this does not re-evaluate OK by itself. ValidateIntervals calls
    /// OKCommand.RaiseCanExecuteChanged right after it stores the message.
    /// </summary>
    public string ErrorMessage
    {
      get { return _errorMessage; }
      set { SetProperty(ref _errorMessage, value); }
    }

    public override bool HasTrueErrors
    {
      // Errors and warnings combine the task's own messages with those of every interval, active
      // or not.
      get { return Errors.Count() > 0; }
    }

    public override bool HasWarnings
    {
      get { return Warnings.Count() > 0; }
    }

    /// <summary>
    /// Builds a new list on each read: the task's own messages from the base class first, then each
    /// interval's in list order. The same text coming from two intervals appears twice.
    /// </summary>
    public override IEnumerable<string> Errors
    {
      get
      {
        List<string> list = new List<string>();
        list.AddRange(base.Errors);
        foreach (AmIntervalViewModel interval in IntervalVMs)
        {
          list.AddRange(interval.Errors);
        }
        return list;
      }
    }

    /// <summary>
    /// Same aggregation as Errors, but for warnings. HasWarnings counts this list.
    /// </summary>
    public override IEnumerable<string> Warnings
    {
      get
      {
        List<string> list = new List<string>();
        list.AddRange(base.Warnings);
        foreach (AmIntervalViewModel interval in IntervalVMs)
        {
          list.AddRange(interval.Warnings);
        }
        return list;
      }
    }

    /// <summary>
    /// Null unless the model is a static task.
    /// </summary>
    private AmTaskStatic TaskStatic
    {
      get { return Task as AmTaskStatic; }
    }

    public AmTaskDynamic TaskDynamic
    {
      get { return Task as AmTaskDynamic; }
    }

    public AmTaskCreep TaskCreep
    {
      get { return Task as AmTaskCreep; }
    }

    public AmTaskTransport TaskTransport
    {
      get { return Task as AmTaskTransport; }
    }

    /// <summary>
    /// Nearly every other member dereferences this. Model must therefore hold an AmTask before any
    /// of them is read, which is why the constructor assigns it first.
    /// </summary>
    public AmTask Task
    {
      get { return Model as AmTask; }
    }

    /// <summary>
    /// Visible only for a creep analysis, the same test CreepMaterialVisibility makes.
    /// </summary>
    public Visibility TransportItemVisibility
    {
      get
      {
        if (PreProject.Instance.AnalysisType != AnalysisType.Creep)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    public bool AutomaticName
    {
      get { return Task.AutomaticName; }
      set
      {
        if (Task.AutomaticName != value)
        {
          Task.AutomaticName = value;
          // Each setter here records one script step only when the value really changes. A
          // repeated value adds nothing to the history.
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "AutomaticName", value));
          // This step is added before any Name step the rename below adds, so replaying the
          // history sets the flag first and then applies the generated name.
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // Turning automatic naming on also renames the task, which goes through the Name setter
          // and records its own script step.
          if (value)
          {
            Name = Task.GetAutomaticName();
          }
          RaisePropertyChanged(() => AutomaticName);
        }
      }
    }

    public string Name
    {
      get { return Task.Name; }
      set
      {
        if (Task.Name != value)
        {
          // An invalid name is dropped silently. Unlike the other setters, the script step is
          // written before the model changes.
          if (!ValidateName(value, DataCenter.Instance.AmTasks)) return;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "Name", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // InpFileName is raised along with Name because the shown input file name is read from
          // the task, which can change with the task name.
          Task.Name = value;
          RaisePropertyChanged(() => InpFileName);
          RaisePropertyChanged(() => Name);
        }
      }
    }

    /// <summary>
    /// Any string is accepted here without validation, and a changed value is written to the model
    /// before its script step is recorded.
    /// </summary>
    public string Description
    {
      get { return Task.Description; }
      set
      {
        if (Task.Description != value)
        {
          Task.Description = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "Description", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => Description);
        }
      }
    }

    public int Id
    {
      get { return Task.Id; }
    }

    /// <summary>
    /// Passes straight through to the model. No script step and no change notification are
    /// produced, and the same value is written again without a check.
    /// </summary>
    public string DefaultTimeUnit
    {
      get { return Task.DefaultTimeUnit; }
      set { Task.DefaultTimeUnit = value; }
    }

    /// <summary>
    /// Kept in the same order as Task.Intervals. The command methods change both lists at matching
    /// indexes. LoadIntervals and CreateFirstInterval replace the whole collection, and the
    /// CollectionChanged handler is attached only by CreateFirstInterval.
    /// </summary>
    public ObservableCollection<AmIntervalViewModel> IntervalVMs { get; set; }

    /// <summary>
    /// Returns a new list on every read, filtered by IsActive. NumberOfIntervals, NumberOfSteps and
    /// Duration derive from it, so inactive intervals count for none of them.
    /// </summary>
    public List<AmIntervalViewModel> ActiveIntervals
    {
      get { return IntervalVMs.Where(i => i.IsActive).ToList(); }
    }

    private int IntervalsNextId
    {
      // The next id is one more than the largest id in use, or 1 for an empty or null list, so it
      // is never reused even when there are gaps.
      get { return IntervalVMs == null || IntervalVMs.Count == 0 ? 1 : IntervalVMs.Max(i => i.Interval.Id) + 1; }
    }

    /// <summary>
    /// The constructor creates this only for a dynamic analysis, so for other types it stays null.
    /// RegressionsNextId and RegressionDeleteCanExecute both accept a null list.
    /// </summary>
    public ObservableCollection<AmRegressionViewModel> RegressionVMs { get; set; }
    public List<AmRegressionViewModel> ActiveRegressions
    {
      get { return RegressionVMs.Where(i => i.IsActive).ToList(); }
    }
    /// <summary>
    /// Same rule as IntervalsNextId: ids 1, 2 and 5 give 6, and an empty or null list gives 1.
    /// </summary>
    private int RegressionsNextId
    {
      get { return RegressionVMs == null || RegressionVMs.Count == 0 ? 1 : RegressionVMs.Max(i => i.Regression.Id) + 1; }
    }

    public AmRegressionViewModel SelectedRegressionVM
    {
      get { return _selectedRegression; }
      set { SetProperty(ref _selectedRegression, value); }
    }

    public AmIntervalViewModel SelectedIntervalVM
    {
      get { return _selectedInterval; }
      set { SetProperty(ref _selectedInterval, value); }
    }

    /// <summary>
    /// Counts only active intervals, so it can be smaller than IntervalVMs.Count.
    /// </summary>
    public int NumberOfIntervals
    {
      get { return ActiveIntervals.Count; }
    }

    /// <summary>
    /// Sums the step counts of the active intervals, e.g. 10 and 5 steps give 15 when both are
    /// active, and 10 when the second is inactive.
    /// </summary>
    public int NumberOfSteps
    {
      get { return ActiveIntervals.Sum(i => i.NumberOfSteps); }
    }

    /// <summary>
    /// Sum of the active interval durations. Inactive intervals add nothing even when they lie
    /// between active ones, so EndTime is start plus this sum rather than the last interval's end.
    /// </summary>
    public double Duration
    {
      get { return ActiveIntervals.Sum(i => i.Duration); }
    }

    public double StartTime
    {
      get { return Task.StartTime; }
      set
      {
        if (Task.StartTime != value)
        {
          Task.StartTime = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "StartTime", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // Start times of all intervals follow the task start. The course is redrawn only on the
          // time axis, because the step axis does not depend on time.
          UpdateStartTimes();

          if (IntervalVMs != null && IntervalVMs.Count > 0
            && !HasHorizontalAxisStepUnit)
            GenerateCourseFunctionWithRefresh();

          // RetardationTimesTo depends on EndTime, which includes StartTime, so it is refreshed
          // together with the start time.
          RaisePropertyChanged(() => StartTime);
          RaisePropertyChanged(() => RetardationTimesFrom);
          RaisePropertyChanged(() => RetardationTimesTo);

          // The automatic lower retardation bound is copied back from the current value so the
          // stored task stays in sync with the start time.
          if (RetardationTimesFromAutomatic && TaskCreep != null)
          {
            TaskCreep.RetardationTimesFrom = RetardationTimesFrom;
            RaisePropertyChanged(() => RetardationTimesFrom);
          }
        }
      }
    }

    public string StartTimeUnit
    {
      get { return Task.StartTimeUnit; }
      set
      {
        if (Task.StartTimeUnit != value)
        {
          // Unlike StartTime, a unit change does not call UpdateStartTimes. It only rebuilds the
          // plot on the time axis, where the horizontal values are converted to units.
          Task.StartTimeUnit = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "StartTimeUnit", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

          if (IntervalVMs != null && IntervalVMs.Count > 0
            && !HasHorizontalAxisStepUnit)
            GenerateCourseFunctionWithRefresh();

          RaisePropertyChanged(() => StartTime);
          RaisePropertyChanged(() => StartTimeUnit);
        }
      }
    }

    /// <summary>
    /// EndTime counts only active intervals, because Duration sums only those.
    /// </summary>
    public double EndTime
    {
      get
      {
        return this.StartTime + this.Duration;
      }
    }

    public bool ActivateRestartAnalysis
    {
      get { return Task.ActivateRestartAnalysis; }
      set
      {
        if (Task.ActivateRestartAnalysis != value)
        {
          Task.ActivateRestartAnalysis = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ActivateRestartAnalysis", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // StoredStepForRestart is raised as well, so a control that becomes visible with restart
          // shows the current value.
          RaisePropertyChanged(() => RestartVisibility);
          RaisePropertyChanged(() => StoredStepForRestart);
          RaisePropertyChanged(() => ActivateRestartAnalysis);
        }
      }
    }

    /// <summary>
    /// Interval add, insert, copy and delete also raise a change for this property, so the shown
    /// value is read from the model again after the interval list changes.
    /// </summary>
    public int StoredStepForRestart
    {
      get { return Task.StoredStepForRestart; }
      set
      {
        if (Task.StoredStepForRestart != value)
        {
          Task.StoredStepForRestart = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "StoredStepForRestart", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => StoredStepForRestart);
        }
      }
    }

    public OldResultsDeletion OldResultDeletion
    {
      get { return Task.OldResultDeletion; }
      set
      {
        if (Task.OldResultDeletion != value)
        {
          Task.OldResultDeletion = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "OldResultDeletion", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => OldResultDeletion);
        }
      }
    }

    /// <summary>
    /// Read-only for bindings. The plot is rebuilt in place inside this object rather than being
    /// replaced.
    /// </summary>
    public AmFunction Function
    {
      get { return _function; }
    }
    public bool HasHorizontalAxisStepUnit
    {
      get { return Task.HasHorizontalAxisStepUnit; }
      set
      {
        if (Task.HasHorizontalAxisStepUnit != value)
        {
          // This change is not recorded as a script step and raises no property change. Only the
          // plot is rebuilt.
          Task.HasHorizontalAxisStepUnit = value;

          // With no intervals there is nothing to plot, so only the model flag changes.
          if (IntervalVMs != null && IntervalVMs.Count > 0)
            GenerateCourseFunctionWithRefresh();
        }
      }
    }
    public bool ShowPointsInCourseFunction
    {
      get { return Task.ShowPointsInCourseFunction; }
      set
      {
        if (Task.ShowPointsInCourseFunction != value)
        {
          Task.ShowPointsInCourseFunction = value;

          // The flag is also pushed onto the existing function object, because the rebuild below
          // does not set ShowPoints itself.
          if (Function != null)
            Function.ShowPoints = value;

          if (IntervalVMs != null && IntervalVMs.Count > 0)
            GenerateCourseFunctionWithRefresh();

          RaisePropertyChanged(() => ShowPointsInCourseFunction);
        }
      }
    }

    // + CALCULATOR
    public CalculatorEnum[] AvailableCalculatorEnums { get; private set; }

    public CalculatorEnum Calculator
    {
      get { return Task.CalculationSettings.Calculator; }
      set
      {
        if (Task.CalculationSettings.Calculator != value)
        {
          Task.CalculationSettings.Calculator = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "Calculator", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // The file, settings, path and turbo visibilities and the derived calculate-in path all
          // depend on the calculator, so each of them is refreshed here.
          RaisePropertyChanged(() => UseExistingCcsFileVisibility);
          RaisePropertyChanged(() => CalculateInSettingsVisibility);
          RaisePropertyChanged(() => ManualCalculateInPathVisibility);
          RaisePropertyChanged(() => ManualCalculateInPath);
          RaisePropertyChanged(() => Calculator);
          RaisePropertyChanged(() => TurboModeVisibility);
        }
      }
    }

    /// <summary>
    /// Hidden for exactly one calculator value and shown for all others, the same test
    /// ManualCalculateInPathVisibility makes.
    /// </summary>
    public Visibility CalculateInSettingsVisibility
    {
      get { return Calculator != CalculatorEnum.AtenaCloud ? Visibility.Visible : Visibility.Collapsed; }
    }

    // + THREADS
    public NumberOfThreadsEnum[] AvailableNumberOfThreads { get; private set; }

    public NumberOfThreadsEnum NumberOfThreads
    {
      get { return Task.CalculationSettings.NumberOfThreads; }
      set
      {
        if (Task.CalculationSettings.NumberOfThreads != value)
        {
          Task.CalculationSettings.NumberOfThreads = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "NumberOfThreads", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => NumberOfThreads);
        }
      }
    }

    /// <summary>
    /// The calculation-settings toggles from here on share one pattern. Each writes only
    /// Task.CalculationSettings, records one script step under its own property name, and raises
    /// only its own change.
    /// </summary>
    public bool OverwriteProtocolFiles
    {
      get { return Task.CalculationSettings.OverwriteProtocolFiles; }
      set
      {
        if (Task.CalculationSettings.OverwriteProtocolFiles != value)
        {
          Task.CalculationSettings.OverwriteProtocolFiles = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "OverwriteProtocolFiles", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => OverwriteProtocolFiles);
        }
      }
    }

    public bool RunInSilentMode
    {
      get { return Task.CalculationSettings.RunInSilentMode; }
      set
      {
        if (Task.CalculationSettings.RunInSilentMode != value)
        {
          Task.CalculationSettings.RunInSilentMode = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RunInSilentMode", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RunInSilentMode);
        }
      }
    }

    public bool RunInTurboMode
    {
      get { return Task.CalculationSettings.RunInTurboMode; }
      set
      {
        if (Task.CalculationSettings.RunInTurboMode != value)
        {
          Task.CalculationSettings.RunInTurboMode = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RunInTurboMode", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RunInTurboMode);
        }
      }
    }

    public bool CatchFPInstructs
    {
      get { return Task.CalculationSettings.CatchFPInstructs; }
      set
      {
        if (Task.CalculationSettings.CatchFPInstructs != value)
        {
          Task.CalculationSettings.CatchFPInstructs = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "CatchFPInstructs", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => CatchFPInstructs);
        }
      }
    }

    public bool Execute
    {
      get { return Task.CalculationSettings.Execute; }
      set
      {
        if (Task.CalculationSettings.Execute != value)
        {
          Task.CalculationSettings.Execute = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "Execute", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => Execute);
        }
      }
    }

    public bool CloseAfterExecutionFinished
    {
      get { return Task.CalculationSettings.CloseAfterExecutionFinished; }
      set
      {
        if (Task.CalculationSettings.CloseAfterExecutionFinished != value)
        {
          Task.CalculationSettings.CloseAfterExecutionFinished = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "CloseAfterExecutionFinished", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => CloseAfterExecutionFinished);
        }
      }
    }

    // + TURBO
    public Visibility TurboModeVisibility
    {
      // Shown for a single calculator value. The Calculator setter raises the change for it.
      get { return Calculator == CalculatorEnum.AtenaStudio ? Visibility.Visible : Visibility.Collapsed; }
    }

    // + FILE
    public Visibility UseExistingCcsFileVisibility
    {
      // Uses the same test as TurboModeVisibility, so the existing-file option and turbo mode
      // appear and disappear together.
      get { return Calculator == CalculatorEnum.AtenaStudio ? Visibility.Visible : Visibility.Collapsed; }
    }

    /// <summary>
    /// Read-only. The input file name setters raise it because its value is read from the task
    /// after those changes.
    /// </summary>
    public string InpDirectoryPath
    {
      get { return Task.InpDirectoryPath; }
    }

    public bool IsManualInpFileName
    {
      get { return Task.IsManualInpFileName; }
      set
      {
        if (Task.IsManualInpFileName != value)
        {
          Task.IsManualInpFileName = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "IsManualInpFileName", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // Switching to a manual name starts from the current automatic name, so the shown file
          // name does not jump.
          if (value)
            Task.InpManualFileNameWithoutExtension = Task.InpAutoFileNameWithoutExtension;
          RaisePropertyChanged(() => InpFileName);
          RaisePropertyChanged(() => InpDirectoryPath);
          RaisePropertyChanged(() => IsManualInpFileName);
        }
      }
    }

    public string InpFileName
    {
      get { return Task.InpFileNameWithoutExtension; }
      set
      {
        // Edits are ignored unless the manual name is on.
        if (IsManualInpFileName)
        {
          // There is no equality check here, so setting the same name again still records a script
          // step. When the manual name is off, nothing is written or recorded.
          Task.InpManualFileNameWithoutExtension = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "InpManualFileNameWithoutExtension", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => InpDirectoryPath);
          RaisePropertyChanged(() => InpFileName);
        }
      }
    }

    public bool UseExistingCcsFile
    {
      get { return Task.CalculationSettings.UseExistingCcsFile; }
      set
      {
        if (Task.CalculationSettings.UseExistingCcsFile != value)
        {
          Task.CalculationSettings.UseExistingCcsFile = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "UseExistingCcsFile", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => UseExistingCcsFile);
        }
      }
    }

    /// <summary>
    /// BroseCcsFilePathExecute also sets this after a file is picked, so a browsed path is recorded
    /// exactly like a typed one.
    /// </summary>
    public string ExistingCcsFilePath
    {
      get { return Task.CalculationSettings.ExistingCcsFilePath; }
      set
      {
        if (Task.CalculationSettings.ExistingCcsFilePath != value)
        {
          Task.CalculationSettings.ExistingCcsFilePath = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ExistingCcsFilePath", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ExistingCcsFilePath);
        }
      }
    }

    /// <summary>
    /// SetCommands assigns this once and wires it to BroseCcsFilePathExecute.
    /// </summary>
    public RelayCommand BrowseCcsFilePathCommand { get; private set; }

    public bool UseManualCalculateInPath
    {
      get { return Task.CalculationSettings.UseManualCalculateInPath; }
      set
      {
        if (Task.CalculationSettings.UseManualCalculateInPath != value)
        {
          Task.CalculationSettings.UseManualCalculateInPath = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "UseManualCalculateInPath", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => UseManualCalculateInPath);
          // The shown path switches between the stored manual path and the derived one, so it is
          // refreshed together with the flag.
          RaisePropertyChanged(() => ManualCalculateInPath);
        }
      }
    }

    public RelayCommand BrowseManualCalculateInPathCommand { get; private set; }

    public Visibility ManualCalculateInPathVisibility
    {
      get { return Calculator != CalculatorEnum.AtenaCloud ? Visibility.Visible : Visibility.Collapsed; }
    }

    public string ManualCalculateInPath
    {
      get
      {
        // The external calculator has no calculate-in path.
        switch (Calculator)
        {
          case CalculatorEnum.AtenaCloud:
          return string.Empty;
        }

        if (UseManualCalculateInPath)
          return Task.CalculationSettings.ManualCalculateInPath;

        // When the path is not set manually, it comes from a versioned environment variable plus
        // the calculator's exe name. The variable is expected to end with a separator; when it is
        // missing, an empty path is returned.
        const string version = "2026";
        var path = Environment.GetEnvironmentVariable($"Atena{version}");
        if (path == null) return string.Empty;
        // A calculator value without a case below leaves the name empty, so the result is the
        // variable's value followed by .exe.
        var name = string.Empty;
        switch (Calculator)
        {
          case CalculatorEnum.AtenaStudio:
          name = "AtenaStudio";
          break;
          case CalculatorEnum.AtenaWin:
          name = "AtenaWin64";
          break;
          case CalculatorEnum.AtenaConsole:
          name = "AtenaConsole64";
          break;
        }

        // The variable's value and the name are joined without adding a separator: a value ending
        // in a separator, such as dir\ , with name N gives dir\N.exe.
        return $"{path}{name}.exe";
      }
      // The setter always writes the stored manual path, even while UseManualCalculateInPath is
      // off. In that state the getter keeps returning the derived path, so the new value only
      // shows once manual mode is on.
      set
      {
        if (Task.CalculationSettings.ManualCalculateInPath != value)
        {
          Task.CalculationSettings.ManualCalculateInPath = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ManualCalculateInPath", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ManualCalculateInPath);
        }
      }
    }

    /// <summary>
    /// Without a creep task this reads 0, and writes are ignored without a script step.
    /// </summary>
    public int RetardationTimesPerDecade
    {
      get
      {
        if (TaskCreep == null) return 0;
        return TaskCreep.RetardationTimesPerDecade;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.RetardationTimesPerDecade != value)
        {
          TaskCreep.RetardationTimesPerDecade = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesPerDecade", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesPerDecade);
        }
      }
    }

    public bool RetardationTimesFromAutomatic
    {
      get
      {
        if (TaskCreep == null) return true;
        return TaskCreep.RetardationTimesFromAutomatic;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.RetardationTimesFromAutomatic != value)
        {
          TaskCreep.RetardationTimesFromAutomatic = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesFromAutomatic", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesFrom);
          RaisePropertyChanged(() => RetardationTimesFromVisibility);
          RaisePropertyChanged(() => RetardationTimesFromAutomatic);
        }
      }
    }

    public string RetardationTimesFromUnit
    {
      get
      {
        if (TaskCreep == null) return string.Empty;
        return TaskCreep.RetardationTimesFromUnit;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.RetardationTimesFromUnit != value)
        {
          TaskCreep.RetardationTimesFromUnit = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesFromUnit", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesFrom);
          RaisePropertyChanged(() => RetardationTimesFromUnit);
        }
      }
    }

    /// <summary>
    /// The getter returns the stored value in both automatic and manual mode, and 0 without a creep
    /// task. Unlike the upper bound, no value is computed here.
    /// </summary>
    public double RetardationTimesFrom
    {
      get
      {
        if (TaskCreep != null)
          return TaskCreep.RetardationTimesFrom;
        return 0d;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.RetardationTimesFrom != value)
        {
          TaskCreep.RetardationTimesFrom = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesFrom", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesFrom);
        }
      }
    }

    public bool RetardationTimesToAutomatic
    {
      get
      {
        if (TaskCreep == null) return true;
        return TaskCreep.RetardationTimesToAutomatic;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.RetardationTimesToAutomatic != value)
        {
          TaskCreep.RetardationTimesToAutomatic = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesToAutomatic", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesTo);
          RaisePropertyChanged(() => RetardationTimesToVisibility);
          RaisePropertyChanged(() => RetardationTimesToAutomatic);
        }
      }
    }

    public bool ActivateCreepMaterials
    {
      get { return Task.ActivateCreepMaterials; }
      set
      {
        if (Task.ActivateCreepMaterials != value)
        {
          Task.ActivateCreepMaterials = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ActivateCreepMaterials", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ApplyInCreepMaterialVisibility);
          RaisePropertyChanged(() => ActivateCreepMaterials);
        }
      }
    }

    public int NumberOfIntervalsTemperature
    {
      get { return Task.NumberOfIntervalsTemperature; }
      set
      {
        if (Task.NumberOfIntervalsTemperature != value)
        {
          Task.NumberOfIntervalsTemperature = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "NumberOfIntervalsTemperature", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => NumberOfIntervalsTemperature);
        }
      }
    }

    public int NumberOfIntervalsHumidity
    {
      get { return Task.NumberOfIntervalsHumidity; }
      set
      {
        if (Task.NumberOfIntervalsHumidity != value)
        {
          Task.NumberOfIntervalsHumidity = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "NumberOfIntervalsHumidity", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => NumberOfIntervalsHumidity);
        }
      }
    }

    public string RetardationTimesToUnit
    {
      get
      {
        if (TaskCreep == null) return string.Empty;
        return TaskCreep.RetardationTimesToUnit;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.RetardationTimesToUnit != value)
        {
          TaskCreep.RetardationTimesToUnit = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesToUnit", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesTo);
          RaisePropertyChanged(() => RetardationTimesToUnit);
        }
      }
    }

    public double RetardationTimesTo
    {
      get
      {
        // Automatic upper bound is 1.2 times the end time, e.g. start 10 plus duration 40 gives
        // 60.
        if (TaskCreep != null)
          if (!RetardationTimesToAutomatic)
            return TaskCreep.RetardationTimesTo;
          else
            return this.EndTime * 1.2D;
        return 0d;
      }
      set
      {
        // In automatic mode the stored value still changes and is recorded, but the getter keeps
        // returning the computed bound until automatic mode is switched off.
        if (TaskCreep != null && TaskCreep.RetardationTimesTo != value)
        {
          TaskCreep.RetardationTimesTo = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "RetardationTimesTo", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => RetardationTimesTo);
        }
      }
    }

    /// <summary>
    /// Reads 0 and ignores writes without a creep task, like the other creep settings.
    /// </summary>
    public int SampleTimesPerDecade
    {
      get
      {
        if (TaskCreep == null) return 0;
        return TaskCreep.SampleTimesPerDecade;
      }
      set
      {
        if (TaskCreep != null && TaskCreep.SampleTimesPerDecade != value)
        {
          TaskCreep.SampleTimesPerDecade = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "SampleTimesPerDecade", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => SampleTimesPerDecade);
        }
      }
    }

    public ObservableCollection<AmRegressionViewModel> DampingVMs { get; set; }


    // DYNAMIC

    public DynamicAnalysisMethod DynamicAnalysisMethod
    {
      // Without a dynamic task this reports the HHT method, so NewmarkVisibility and HHTVisibility
      // read as visible and WilsonVisibility reads as collapsed.
      get
      {
        if (TaskDynamic == null) return DynamicAnalysisMethod.HilberHughesTaylor;
        return TaskDynamic.DynamicAnalysisMethod;
      }
      set
      {
        // Unlike the other dynamic setters, this one does not check TaskDynamic for null.
        if (TaskDynamic.DynamicAnalysisMethod != value)
        {
          TaskDynamic.DynamicAnalysisMethod = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "DynamicAnalysisMethod", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          // All three parameter-group visibilities depend on the method, so each is refreshed
          // before the method itself.
          RaisePropertyChanged(() => NewmarkVisibility);
          RaisePropertyChanged(() => HHTVisibility);
          RaisePropertyChanged(() => WilsonVisibility);
          RaisePropertyChanged(() => DynamicAnalysisMethod);
        }
      }
    }

    /// <summary>
    /// Alpha, beta, gamma and theta share one pattern: 0 and no write without a dynamic task. Which
    /// of them are shown depends on the method visibilities below.
    /// </summary>
    public double ParameterAlpha
    {
      get
      {
        if (TaskDynamic == null) return 0d;
        return TaskDynamic.ParameterAlpha;
      }
      set
      {
        if (TaskDynamic != null && TaskDynamic.ParameterAlpha != value)
        {
          TaskDynamic.ParameterAlpha = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ParameterAlpha", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ParameterAlpha);
        }
      }
    }

    public double ParameterBeta
    {
      get
      {
        if (TaskDynamic == null) return 0d;
        return TaskDynamic.ParameterBeta;
      }
      set
      {
        if (TaskDynamic != null && TaskDynamic.ParameterBeta != value)
        {
          TaskDynamic.ParameterBeta = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ParameterBeta", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ParameterBeta);
        }
      }
    }

    public double ParameterGamma
    {
      get
      {
        if (TaskDynamic == null) return 0d;
        return TaskDynamic.ParameterGamma;
      }
      set
      {
        if (TaskDynamic != null && TaskDynamic.ParameterGamma != value)
        {
          TaskDynamic.ParameterGamma = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ParameterGamma", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ParameterGamma);
        }
      }
    }

    public double ParameterTheta
    {
      get
      {
        if (TaskDynamic == null) return 0d;
        return TaskDynamic.ParameterTheta;
      }
      set
      {
        if (TaskDynamic != null && TaskDynamic.ParameterTheta != value)
        {
          TaskDynamic.ParameterTheta = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ParameterTheta", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ParameterTheta);
        }
      }
    }

    public bool IsDampingByCoeff
    {
      get
      {
        if (TaskDynamic == null) return false;
        return TaskDynamic.IsDampingByCoeff;
      }
      set
      {
        // The null-conditional check is true when TaskDynamic is null, so the assignment below
        // then dereferences null.
        if (TaskDynamic?.IsDampingByCoeff != value)
        {
          TaskDynamic.IsDampingByCoeff = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "IsDampingByCoeff", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => DampingByRegressionVisibility);
          RaisePropertyChanged(() => DampingByCoeffVisibility);
          RaisePropertyChanged(() => IsDampingByCoeff);
        }
      }
    }

    /// <summary>
    /// The mass and stiffness coefficients are only shown while IsDampingByCoeff is true. Without a
    /// dynamic task they read 0 and ignore writes.
    /// </summary>
    public double DampingMassCoeff
    {
      get
      {
        if (TaskDynamic == null) return 0d;
        return TaskDynamic.DampingMassCoeff;
      }
      set
      {
        if (TaskDynamic != null && TaskDynamic.DampingMassCoeff != value)
        {
          TaskDynamic.DampingMassCoeff = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "DampingMassCoeff", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => DampingMassCoeff);
        }
      }
    }

    public double DampingStiffnessCoeff
    {
      get
      {
        if (TaskDynamic == null) return 0d;
        return TaskDynamic.DampingStiffnessCoeff;
      }
      set
      {
        if (TaskDynamic != null && TaskDynamic.DampingStiffnessCoeff != value)
        {
          TaskDynamic.DampingStiffnessCoeff = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "DampingStiffnessCoeff", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => DampingStiffnessCoeff);
        }
      }
    }

    public Visibility NewmarkVisibility
    {
      get {
        // The Newmark parameters also apply to HHT, and HHT adds alpha on top.
        return (DynamicAnalysisMethod == DynamicAnalysisMethod.Newmark
          || DynamicAnalysisMethod == DynamicAnalysisMethod.HilberHughesTaylor) ? Visibility.Visible : Visibility.Collapsed; }
    }

    public Visibility HHTVisibility
    {
      get { return DynamicAnalysisMethod == DynamicAnalysisMethod.HilberHughesTaylor ? Visibility.Visible : Visibility.Collapsed; }
    }

    /// <summary>
    /// Visible for either Wilson variant. Newmark and HHT hide it.
    /// </summary>
    public Visibility WilsonVisibility
    {
      get {
        return (DynamicAnalysisMethod == DynamicAnalysisMethod.Wilson ||
          DynamicAnalysisMethod == DynamicAnalysisMethod.ModifiedWilson)
          ? Visibility.Visible : Visibility.Collapsed; }
    }

    /// <summary>
    /// This and DampingByCoeffVisibility are always opposite, so exactly one damping panel shows.
    /// Without a dynamic task IsDampingByCoeff is false, so the regression panel is the one shown.
    /// </summary>
    public Visibility DampingByRegressionVisibility
    {
      get { return IsDampingByCoeff ? Visibility.Collapsed : Visibility.Visible; }
    }

    public Visibility DampingByCoeffVisibility
    {
      get { return IsDampingByCoeff ? Visibility.Visible : Visibility.Collapsed; }
    }

    // TRANSPORT

    public TransientTimeIntegration TransientTimeIntegration
    {
      // Reports Crank-Nicholson integration when there is no transport task, and ignores writes
      // then.
      get
      {
        if (TaskTransport == null) return TransientTimeIntegration.CrankNicholson;
        return TaskTransport.TransientTimeIntegration;
      }
      set
      {
        if (TaskTransport != null && TaskTransport.TransientTimeIntegration != value)
        {
          TaskTransport.TransientTimeIntegration = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "TransientTimeIntegration", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => TransientTimeIntegration);
        }
      }
    }

    /// <summary>
    /// Reads 0 and ignores writes without a transport task.
    /// </summary>
    public double CrankNicholsonTheta
    {
      get
      {
        if (TaskTransport == null) return 0d;
        return TaskTransport.CrankNicholsonTheta;
      }
      set
      {
        if (TaskTransport != null && TaskTransport.CrankNicholsonTheta != value)
        {
          TaskTransport.CrankNicholsonTheta = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "CrankNicholsonTheta", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => CrankNicholsonTheta);
        }
      }
    }

    /// <summary>
    /// The setter also raises VisibilityExport, which shows the two export path fields.
    /// </summary>
    public bool ExportTransportResults
    {
      get
      {
        if (TaskTransport == null) return false;
        return TaskTransport.ExportTransportResults;
      }
      set
      {
        if (TaskTransport != null && TaskTransport.ExportTransportResults != value)
        {
          TaskTransport.ExportTransportResults = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ExportTransportResults", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => VisibilityExport);
          RaisePropertyChanged(() => ExportTransportResults);
        }
      }
    }

    /// <summary>
    /// The export paths read as empty strings without a transport task. No path format is checked
    /// here.
    /// </summary>
    public string ExportResultsTo
    {
      get
      {
        if (TaskTransport == null) return string.Empty;
        return TaskTransport.ExportResultsTo;
      }
      set
      {
        if (TaskTransport != null && TaskTransport.ExportResultsTo != value)
        {
          TaskTransport.ExportResultsTo = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ExportResultsTo", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ExportResultsTo);
        }
      }
    }

    public string ExportGeometryTo
    {
      get
      {
        if (TaskTransport == null) return string.Empty;
        return TaskTransport.ExportGeometryTo;
      }
      set
      {
        if (TaskTransport != null && TaskTransport.ExportGeometryTo != value)
        {
          TaskTransport.ExportGeometryTo = value;
          string command = TaskEditCommand.Instance.ToScript(new Tuple<AmTask, string, object>(Task, "ExportGeometryTo", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
          RaisePropertyChanged(() => ExportGeometryTo);
        }
      }
    }

    #endregion

    #region Commands

    #region Interval Commands

    /// <summary>
    /// Has a public setter, but the constructor's SetCommands call is what assigns it.
    /// </summary>
    public RelayCommand IntervalAddCommand { get; set; }

    public void IntervalAddExecute(object param)
    {
      // The script step is recorded before the view model and the model get the interval, so
      // replaying the history creates it in the same order.
      AmInterval newInterval = new AmInterval(Task, this.IntervalsNextId);
      string command = IntervalCreateCommand.Instance.ToScript(newInterval);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      AmIntervalViewModel newIntervalVM = new AmIntervalViewModel(this, newInterval);
      // When the CollectionChanged handler is attached, it runs on this Add, before
      // Task.AddInterval below, so at that moment it sees the model without the new interval.
      this.IntervalVMs.Add(newIntervalVM);
      this.Task.AddInterval(newInterval, true);

      this.SelectedIntervalVM = newIntervalVM;
      // Every interval view model is refreshed, not just the new one, because the interval list
      // they belong to has changed.
      this.UpdateAllIntervalConstructionDefinitionVMs();
      this.RaisePropertyChanged(() => this.StoredStepForRestart);

      // Re-evaluates the delete command, since it depends on there being more than one interval.
      this.UpdateCommands();
      this.GenerateCourseFunctionWithRefresh();
    }

    public RelayCommand IntervalInsertCommand { get; set; }

    public void IntervalInsertExecute(object param)
    {
      // The new interval takes the selected one's position, and the items from there on shift
      // down. Ids are then renumbered so they match the order again.
      int selectedIndex = this.IntervalVMs.IndexOf(this.SelectedIntervalVM);
      // With nothing selected, IndexOf gives -1, so the new interval is appended at the end.
      if (selectedIndex < 0)
        selectedIndex = this.IntervalVMs.Count;
      // The constructor is passed the selected index, and the renumbering below then fixes the id.
      AmInterval newInterval = new AmInterval(Task, selectedIndex);
      // The name is chosen against all current interval names, so repeated inserts do not produce
      // duplicate names.
      newInterval.Name = NamesHelper.GetSuitableName("Inserted interval", this.IntervalVMs.Select(i => i.Interval.Name));
      string command = global::AtenaStudio.Preprocessor.Commands.IntervalInsertCommand.Instance.ToScript(newInterval);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      AmIntervalViewModel newIntervalVM = new AmIntervalViewModel(this, newInterval);
      this.IntervalVMs.Insert(selectedIndex, newIntervalVM);
      // Renumbering walks the view models, whose Interval objects are the ones the model holds, so
      // ids follow the new order. Inserting at index 1 into ids 1, 2, 3 gives 1, 2, 3, 4, with the
      // new interval as 2.
      this.IntervalRenumbering();

      // The same index is used for the model, so both lists stay aligned position by position.
      this.Task.InsertInterval(selectedIndex, newInterval, true);

      this.SelectedIntervalVM = newIntervalVM;
      this.UpdateAllIntervalConstructionDefinitionVMs();
      this.RaisePropertyChanged(() => this.StoredStepForRestart);

      this.UpdateCommands();
      this.GenerateCourseFunctionWithRefresh();
    }

    public RelayCommand IntervalCopyCommand { get; set; }

    public void IntervalCopyExecute(object param)
    {
      // A selected interval is required, because the original is dereferenced straight away.
      AmIntervalViewModel original = this.SelectedIntervalVM;
      int newId = this.IntervalsNextId;
      // The copy gets the next free id, and its name records which interval id it was copied from.
      string newName = AmIntervalConstants.GetUniqueName(newId) + " (copy of #" + original.Interval.Id + ")";

      // The clone keeps its links, and only the name and id are changed afterwards.
      AmInterval newInterval = original.Interval.CreateClone(CloneTypes.WithLinks);
      // For example, next id 4 copied from interval 2 gives the unique name for 4 followed by "
      // (copy of #2)".
      newInterval.Name = newName;
      // SetId is only allowed while the id lock is held, so the lock is set just for this call.
      newInterval.IdLock = AccessLocks.EntityIdLock;
      newInterval.SetId(newId);
      newInterval.IdLock = 0;

      AmIntervalViewModel newIntervalVM = new AmIntervalViewModel(this, newInterval);

      string command = global::AtenaStudio.Preprocessor.Commands.IntervalCopyCommand.Instance.ToScript(new Tuple<AmInterval, AmInterval>(original.Interval, newInterval));
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      this.IntervalVMs.Add(newIntervalVM);
      // Unlike Add, the copy goes straight into Task.Intervals and does not call UpdateCommands.
      this.Task.Intervals.Add(newInterval);

      this.SelectedIntervalVM = newIntervalVM;
      this.UpdateAllIntervalConstructionDefinitionVMs();
      this.RaisePropertyChanged(() => this.StoredStepForRestart);

      this.GenerateCourseFunctionWithRefresh();
    }

    public RelayCommand IntervalDeleteCommand { get; set; }

    public void IntervalDeleteExecute(object param)
    {
      // The parameter only gates the action by its type. Its value is not used to find the
      // interval.
      if (param is int)
      {
        MessageBoxResult result = MessageBoxExt.Question("Delete interval?", "Do you really want to permanently delete selected interval?");
        if (result == MessageBoxResult.No) return;
        // The selected interval is deleted, as Up and Down move it: the id the button carries is
        // the one it had when it was selected, before any renumbering.
        AmIntervalViewModel intervalVM = this.SelectedIntervalVM;
        int index = this.IntervalVMs.IndexOf(intervalVM);

        string command = global::AtenaStudio.Preprocessor.Commands.IntervalDeleteCommand.Instance.ToScript(intervalVM.Interval);
        ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

        // Removing from the view model list first fires the CollectionChanged handler, when it is
        // attached, before the model removal below.
        this.IntervalVMs.Remove(intervalVM);
        this.Task.RemoveInterval(intervalVM.Interval, true);
        // After a delete, the previous interval is selected; if the first one was deleted, the new
        // first one takes its place.
        if (index > 0)
          this.SelectedIntervalVM = this.IntervalVMs[index - 1];
        else
          this.SelectedIntervalVM = this.IntervalVMs[index];

        // Renumbering runs after the new selection is set and closes the gap: deleting 2 from 1,
        // 2, 3 leaves 1, 2.
        this.IntervalRenumbering();
        this.UpdateAllIntervalConstructionDefinitionVMs();
        this.RaisePropertyChanged(() => this.StoredStepForRestart);

        this.UpdateCommands();
        this.GenerateCourseFunctionWithRefresh();
      }
    }

    public bool IntervalDeleteCanExecute(object param)
    {
      // At least one interval must always remain, so the delete index below can never fall past
      // the end.
      return this.IntervalVMs?.Count > 1;
    }

    public RelayCommand IntervalUpCommand { get; set; }

    public void IntervalUpExecute(object param)
    {
      int index = this.IntervalVMs.IndexOf(this.SelectedIntervalVM);
      // The first interval cannot move up.
      if (index == 0) return;

      // The step records the interval before it moves, so replaying the history moves the same
      // item.
      string command = IntervalUpMoveCommand.Instance.ToScript(this.SelectedIntervalVM.Interval);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      // The view model list and the model list are moved in the same way so their positions stay
      // matched. Step and start times are then recalculated for the new order.
      this.IntervalVMs.Move(index, index - 1);
      this.Task.Intervals.Move(index, index - 1);
      this.Task.UpdateStepsAndTime();
      this.IntervalRenumbering();

      this.GenerateCourseFunctionWithRefresh();
    }

    public RelayCommand IntervalDownCommand { get; set; }

    public void IntervalDownExecute(object param)
    {
      int index = this.IntervalVMs.IndexOf(this.SelectedIntervalVM);
      // The last interval cannot move down.
      if (index == (this.IntervalVMs.Count - 1)) return;

      string command = IntervalDownMoveCommand.Instance.ToScript(this.SelectedIntervalVM.Interval);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      // Both lists move by one position in the same direction, then steps and times are
      // recalculated and ids renumbered, just as when moving up.
      this.IntervalVMs.Move(index, index + 1);
      this.Task.Intervals.Move(index, index + 1);
      this.Task.UpdateStepsAndTime();
      this.IntervalRenumbering();

      this.GenerateCourseFunctionWithRefresh();
    }

    /// <summary>
    /// Sets interval ids to 1..n in display order. The id lock is taken around SetId and released
    /// right after, and each view model is notified so its shown Id refreshes.
    /// </summary>
    private void IntervalRenumbering()
    {
      int newId = 0;
      foreach (AmIntervalViewModel intervalVM in this.IntervalVMs)
      {
        // Indexing by newId reaches the same item as the loop variable, since newId counts
        // positions from 0.
        this.IntervalVMs[newId].Interval.IdLock = AccessLocks.EntityIdLock;
        this.IntervalVMs[newId].Interval.SetId(newId + 1);
        this.IntervalVMs[newId].Interval.IdLock = 0;
        // The lambda captures newId, so it must be read before the increment below.
        this.IntervalVMs[newId].RaisePropertyChanged(() => this.IntervalVMs[newId].Id);
        newId++;
      }
    }

    #endregion

    #region Regression Commands

    /// <summary>
    /// Same scheme as IntervalRenumbering, applied to regressions: ids become 1..n by position,
    /// each under the id lock, and each view model raises its Id.
    /// </summary>
    private void RegressionRenumbering()
    {
      int newId = 0;
      foreach (AmRegressionViewModel regressionVM in this.RegressionVMs)
      {
        this.RegressionVMs[newId].Regression.IdLock = AccessLocks.EntityIdLock;
        this.RegressionVMs[newId].Regression.SetId(newId + 1);
        this.RegressionVMs[newId].Regression.IdLock = 0;
        this.RegressionVMs[newId].RaisePropertyChanged(() => this.RegressionVMs[newId].Id);
        newId++;
      }
    }

    public RelayCommand RegressionAddCommand { get; set; }

    public void RegressionAddExecute(object param)
    {
      // New regressions take the next id after the current maximum, or 1 when there are none.
      AmRegression newRegression = new AmRegression(Task, RegressionsNextId);
      string command = RegressionCreateCommand.Instance.ToScript(newRegression);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      AmRegressionViewModel newRegressionVM = new AmRegressionViewModel(this, newRegression);
      // RegressionVMs exists here because these commands are created only for a dynamic analysis,
      // the same condition under which the constructor builds the list.
      this.RegressionVMs.Add(newRegressionVM);
      this.Task.AddRegression(newRegression, true);

      this.SelectedRegressionVM = newRegressionVM;

      // Delete may become enabled once the count passes two, so it is re-evaluated after every
      // add.
      this.RegressionDeleteCommand.RaiseCanExecuteChanged();
    }

    public RelayCommand RegressionInsertCommand { get; set; }

    public void RegressionInsertExecute(object param)
    {
      int selectedIndex = this.RegressionVMs.IndexOf(this.SelectedRegressionVM);
      // With nothing selected, IndexOf gives -1, so the regression is appended at the end.
      if (selectedIndex < 0)
        selectedIndex = this.RegressionVMs.Count;
      // The new regression takes the selected index as its id, and the renumbering below then
      // assigns ids by position.
      AmRegression newRegression = new AmRegression(Task, selectedIndex);
      string command = global::AtenaStudio.Preprocessor.Commands.RegressionInsertCommand.Instance.ToScript(newRegression);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

      AmRegressionViewModel newRegressionVM = new AmRegressionViewModel(this, newRegression);
      this.RegressionVMs.Insert(selectedIndex, newRegressionVM);
      this.RegressionRenumbering();

      // The model gets the regression at the same index, keeping the two lists aligned.
      this.Task.InsertRegression(selectedIndex, newRegression, true);

      this.SelectedRegressionVM = newRegressionVM;

      this.RegressionDeleteCommand.RaiseCanExecuteChanged();
    }

    public RelayCommand RegressionDeleteCommand { get; set; }

    public void RegressionDeleteExecute(object param)
    {
      if (param is int)
      {
        MessageBoxResult result = MessageBoxExt.Question("Delete regression?", "Do you really want to permanently delete selected regression?");
        if (result == MessageBoxResult.No) return;
        // Unlike interval delete, the target here is found by the id passed in param, so the bound
        // control must pass the regression id as an int.
        AmRegressionViewModel regressionVM = this.RegressionVMs.Where(vm => vm.Regression.Id == (int)param).FirstOrDefault();
        int index = this.RegressionVMs.IndexOf(regressionVM);

        string command = global::AtenaStudio.Preprocessor.Commands.RegressionDeleteCommand.Instance.ToScript(regressionVM.Regression);
        ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);

        this.RegressionVMs.Remove(regressionVM);
        this.Task.RemoveRegression(regressionVM.Regression, true);
        // Selection moves to the previous regression, or to the new first one when the first was
        // deleted. Delete is only enabled with more than two regressions, so at least two remain
        // and index 0 exists.
        if (index > 0)
          this.SelectedRegressionVM = this.RegressionVMs[index - 1];
        else
          this.SelectedRegressionVM = this.RegressionVMs[index];

        // This renumbers the model's regressions instead of the view models, which gives the same
        // 1..n order because both lists were changed the same way.
        int id = 0;
        foreach (AmRegression regression in this.Task.Regressions)
        {
          regression.IdLock = AccessLocks.EntityIdLock;
          regression.SetId(id + 1);
          regression.IdLock = 0;
          id++;
        }
        // Each view model raises Id afterwards so the renumbered ids show.
        foreach (AmRegressionViewModel vm in this.RegressionVMs)
          vm.RaisePropertyChanged(() => vm.Id);

        this.RegressionDeleteCommand.RaiseCanExecuteChanged();
      }
    }

    public bool RegressionDeleteCanExecute(object param)
    {
      // Deletion is only enabled while more than two regressions remain.
      return this.RegressionVMs?.Count > 2;
    }

    #endregion

    #endregion

    #region Constructors

    public AmTaskViewModel(AmTask task, bool editMode)
      : base(editMode)
    {
      // Assigned first because nearly every member, including the loaders below, reads Task, which
      // casts Model.
      this.Model = task;
      // The shared interval names list is reset for each dialog and refilled when the interval
      // collection changes.
      AmIntervalConstants.NamesCollection.Clear();

      if (!editMode)
      {
        this.DialogTitle = AtenaStudio.Localization.Analysis.NewTaskHdr;

        // A new task with no intervals gets one created and recorded as a script step. Only this
        // path subscribes to interval collection changes.
        if (task.Intervals.Count > 0)
          this.LoadIntervals();
        else
          this.CreateFirstInterval();

        if (PreProject.Instance.AnalysisType == AnalysisType.Dynamic)
        {
          if (task.Regressions.Count > 0)
            this.LoadRegressions();
          else
          {
            // Regression changes are only tracked for a dynamic run that starts with no
            // regressions.
            this.RegressionVMs = new ObservableCollection<AmRegressionViewModel>();
            this.RegressionVMs.CollectionChanged += Regressions_CollectionChanged;
          }
        }
      }
      else
      {
        // In edit mode the task's intervals are loaded as they are, and regressions are loaded
        // only for a dynamic analysis.
        this.DialogTitle = string.Format(AtenaStudio.Localization.Analysis.EditTaskHdrFmt, task.Id);
        this.LoadIntervals();
        if (PreProject.Instance.AnalysisType == AnalysisType.Dynamic)
          this.LoadRegressions();

        // Refreshes each interval's construction definitions once all interval view models exist.
        this.UpdateAllIntervalConstructionDefinitionVMs();
      }

      // The calculator list is built from the Portable value's enum type.
      this.AvailableCalculatorEnums = HelperFunctions.GetValuesOfEnum(CalculatorEnum.AtenaWin);
      // The thread-count choices come from the full NumberOfThreadsEnum.
      this.AvailableNumberOfThreads = HelperFunctions.GetValuesOfEnum<NumberOfThreadsEnum>();

      // Commands are created before the plot is built. On the time axis GenerateCourseFunction
      // reads SelectedIntervalVM, which the loading or creation above sets whenever the task has
      // intervals.
      this.SetCommands();

      // The course is built before validation, and validation runs only in edit mode.
      this.GenerateCourseFunction();
      // Rules and labels are taken from the task, so the base validation uses the model's own
      // definitions.
      this.SetRules();
      this.SetLabels();

      if (editMode)
        this.ValidateAll();
    }

    #endregion

    #region Methods

    #region Private Methods

    /// <summary>
    /// IntervalVMs is still null here, so IntervalsNextId gives 1. The interval goes into the model
    /// first, then its script step is recorded, and the handler is attached only after the first
    /// view model is in the list, so that initial Add does not trigger it.
    /// </summary>
    private void CreateFirstInterval()
    {
      AmInterval firstInterval = new AmInterval(Task, IntervalsNextId);
      Task.Intervals.Add(firstInterval);
      string command = IntervalCreateCommand.Instance.ToScript(firstInterval);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
      IntervalVMs = new ObservableCollection<AmIntervalViewModel>();
      SelectedIntervalVM = new AmIntervalViewModel(this, firstInterval);
      IntervalVMs.Add(SelectedIntervalVM);
      IntervalVMs.CollectionChanged += Intervals_CollectionChanged;
    }

    /// <summary>
    /// Wraps every model interval in order and selects the first. An empty model leaves the
    /// selection as it was.
    /// </summary>
    private void LoadIntervals()
    {
      IntervalVMs = new ObservableCollection<AmIntervalViewModel>();
      foreach (AmInterval item in Task.Intervals)
      {
        AmIntervalViewModel itemVM = new AmIntervalViewModel(this, item);
        IntervalVMs.Add(itemVM);
      }
      if (IntervalVMs.Count > 0)
        SelectedIntervalVM = IntervalVMs.First();
    }

    /// <summary>
    /// Adds a regression with the given angular velocity and damping to the model, records its
    /// script step, and appends and selects its view model. RegressionVMs must already exist.
    /// </summary>
    private void CreateRegression(double angularVelocity, double damping)
    {
      AmRegression newRegression = new AmRegression(Task, RegressionsNextId);
      newRegression.AngularVelocity = angularVelocity;
      newRegression.Damping = damping;

      Task.Regressions.Add(newRegression);
      string command = RegressionCreateCommand.Instance.ToScript(newRegression);
      ScriptManager.Instance.ScriptHistory.AddScript(script: command, invokeEventHandler: true);
      SelectedRegressionVM = new AmRegressionViewModel(this, newRegression);
      RegressionVMs.Add(SelectedRegressionVM);
    }

    /// <summary>
    /// Same as LoadIntervals, for regressions. No CollectionChanged handler is attached on this
    /// path.
    /// </summary>
    private void LoadRegressions()
    {
      RegressionVMs = new ObservableCollection<AmRegressionViewModel>();
      foreach (AmRegression item in Task.Regressions)
      {
        AmRegressionViewModel itemVM = new AmRegressionViewModel(this, item);
        RegressionVMs.Add(itemVM);
      }
      if (RegressionVMs.Count > 0)
        SelectedRegressionVM = RegressionVMs.First();
    }

    /// <summary>
    /// Supplies the task's rule set to the base class validation.
    /// </summary>
    protected override void SetRules()
    {
      this._rules = Task.Rules;
    }

    /// <summary>
    /// Supplies the task's property labels to the base class, which uses them alongside the rules.
    /// </summary>
    protected override void SetLabels()
    {
      this._propertyLabels = Task.PropertyLabels;
    }

    private void GenerateCourseFunction()
    {
      // The function object is created once and reused, so existing bindings to Function stay
      // valid; only its values are rebuilt.
      if (_function == null)
      {
        _function = new AmFunction("");
        Function.ShowPrefixForFocusedPoint = false;
        Function.AutoUpdateLabels = false;
        Function.VerticalAxisLabel = "Final Multiplier";
      }
      // The axis name is reset on every rebuild, so switching the step axis on or off renames it.
      Function.HorizontalSeries.Name = this.HasHorizontalAxisStepUnit ? "Step" : "Time";
      // The time unit comes from the selected interval, so a selected interval must exist here.
      if (!this.HasHorizontalAxisStepUnit)
        Function.HorizontalSeries.Unit = this.SelectedIntervalVM.TimeUnit;

      Function.HorizontalSeries.Values.Clear();
      Function.VerticalSeries.Clear();
      // With no active interval, the plot is left empty once the old values are cleared.
      if (IntervalVMs.Count == 0 || IntervalVMs.Where(i => i.IsActive).Count() == 0) return;

      // A HashSet keeps each load case once even when several intervals use it, so each load case
      // gets exactly one series.
      var loadCasesList = new HashSet<AmLoadCase>();
      foreach (AmIntervalViewModel intervalVM in IntervalVMs.Where(i => i.IsActive))
      {
        foreach (AmIntervalLoadCaseViewModel intervalLoadCaseVM in intervalVM.IntervalLoadCaseVMs.Where(lc => lc.IsActive))
        {
          loadCasesList.Add(intervalLoadCaseVM.LoadCase);
        }
      }
      int seriesId = 0;
      foreach (AmLoadCase loadCase in loadCasesList)
      {
        // Series ids count from 0 in the order the set yields the load cases.
        AmFunctionVerticalSeries newSeries = new AmFunctionVerticalSeries(loadCase.Name, seriesId++);
        // The series of the load case selected in the selected interval is marked, so the plot
        // highlights it.
        if (this.SelectedIntervalVM != null && this.SelectedIntervalVM.SelectedIntervalLoadCaseVM != null
          && loadCase == this.SelectedIntervalVM.SelectedIntervalLoadCaseVM.LoadCase)
        {
          newSeries.IsSelected = true;
        }
        Function.VerticalSeries.Add(newSeries);
      }

      AmFunctionSeries functionSeriesHorizontal = this.Function.HorizontalSeries;

      // The first horizontal point is 0 on the step axis. On the time axis it is the first active
      // interval's start, converted into the selected interval's unit.
      if (this.HasHorizontalAxisStepUnit)
      {
        functionSeriesHorizontal.Values.Add(0);
      }
      else
      {
        AmIntervalViewModel firstActiveInterval = IntervalVMs.Where(i => i.IsActive).First();
        double firstStepTime = UnitsConverter.ConvertToUserUnits(
          this.SelectedIntervalVM.TimeUnit, firstActiveInterval.StartTime);
        functionSeriesHorizontal.Values.Add(firstStepTime);
      }

      foreach (var item in Function.VerticalSeries)
      {
        // Every series starts at 0 at that first point. Both passes below add exactly
        // NumberOfSteps values per active interval, so each series always has as many values as
        // the horizontal series.
        item.Values.Add(0);
      }

      // Builds the course plot: one vertical series per load case active in any active interval,
      // each starting at 0, then one point per step. Step axis runs 0,1,2,…; time axis runs from
      // the first active interval's start in steps of (EndTime - StartTime) / NumberOfSteps, e.g.
      // an interval 0..10 with 5 steps gives 2, 4, 6, 8, 10.
      int stepOffset = 0;
      foreach (var intervalVM in IntervalVMs.Where(i => i.IsActive))
      {
        foreach (AmFunctionVerticalSeries series in Function.VerticalSeries)
        {
          // Matched by name, so a series takes the first active load case of that name in this
          // interval. An interval without one just repeats the last value for each of its steps.
          AmIntervalLoadCaseViewModel loadCaseForSerie = intervalVM.IntervalLoadCaseVMs.Where(lcvm => lcvm.IsActive).
            FirstOrDefault(l => series.Name == l.LoadCase.Name);

          // Each interval continues from the last accumulated value of the series, so the plot is
          // cumulative across intervals.
          double accumulatedValue = series.Values.Last();

          double preStepIncrement;
          double intervalStart;
          double time;
          // Step numbers of the static step axis carry no unit, so they are not converted back.
          string plotUnit = null;

          // for step, (preStepIncrement == 1 && HasHorizontalAxisStepUnit) => ignored
          if (!(HasHorizontalAxisStepUnit && PreProject.Instance.AnalysisType == AnalysisType.Static))
          {
            plotUnit = Function.HorizontalSeries.Unit;
            preStepIncrement = UnitsConverter.ConvertToUserUnits(
              Function.HorizontalSeries.Unit, (intervalVM.EndTime - intervalVM.StartTime) / intervalVM.NumberOfSteps);
            intervalStart = UnitsConverter.ConvertToUserUnits(
              Function.HorizontalSeries.Unit, intervalVM.StartTime);
            time = intervalStart + preStepIncrement;
          } else
          {
            // A step axis outside a static analysis still takes the first branch, so load
            // functions are evaluated at real times while the horizontal axis shows step numbers.
            preStepIncrement = 1; intervalStart = 0; time = 1;
          }

          for (int j = 1; j <= intervalVM.NumberOfSteps; j++)
          {
            if (loadCaseForSerie != null)
            {
              // A null StepNumbers means every step of the interval applies; otherwise only the
              // listed step numbers add an increment, and the other steps repeat the previous
              // value.
              bool step_j_notexcluded = loadCaseForSerie.IntervalLoadCase.StepNumbers == null
                       || loadCaseForSerie.IntervalLoadCase.StepNumbers.Contains(j);

              if (step_j_notexcluded)
              {
                // The interval supplies the raw increment for step j. A load function, if set,
                // scales it by that function's value.
                double increment = intervalVM.Interval.GetIncrement(loadCaseForSerie.IntervalLoadCase, j);
                if (loadCaseForSerie.FunctionILCVM?.Function != null)
                {
                  AmFunction f = loadCaseForSerie.FunctionILCVM.Function;
                  // When the load function is time based, the current and previous times are
                  // converted from the plot's unit into that function's own unit before the lookup.
                  double fStart = intervalStart;
                  double fTime = time;
                  if (f.HorizontalSeries.Quantity == "TIME")
                  {
                    fStart = UnitsConverter.ConvertToUserUnits(f.HorizontalSeries.Unit, UnitsConverter.ConvertToDefaultUnits(plotUnit, intervalStart));
                    fTime = UnitsConverter.ConvertToUserUnits(f.HorizontalSeries.Unit, UnitsConverter.ConvertToDefaultUnits(plotUnit, time));
                  }

                  // For a Total function with value 1 at time 2 and value 3 at time 4, the step
                  // ending at 4 scales the increment by 3 - 1 = 2. For any other function type it
                  // is scaled by 3.
                  double value = AmFunction.GetVerticalValueOnHorizontalMonotoneFunction(fTime, loadCaseForSerie.FunctionILCVM.Function);
                  // A cumulative function gives a total value, so the value at the previous step
                  // time is subtracted to get only this step's share.
                  if (loadCaseForSerie.FunctionILCVM.Function.FunctionType == AmFunctionType.Total)
                    value -= AmFunction.GetVerticalValueOnHorizontalMonotoneFunction(fStart, loadCaseForSerie.FunctionILCVM.Function);
                  increment *= value;
                }
                accumulatedValue += increment;
              }

              // With an increment of 5 on each of two steps, the values become 5 and 10. The next
              // interval then starts from 10.
              series.Values.Add(accumulatedValue);
            }
            else
              series.Values.Add(series.Values.Last());

            // The previous step's time becomes the start for the next step's cumulative
            // difference.
            intervalStart = time;
            time += preStepIncrement;
          }
        }
        // The horizontal values are built in a separate pass, after the vertical series, using the
        // same per-step increment as the vertical pass.
        double _preStepIncrement = UnitsConverter.ConvertToUserUnits(
            Function.HorizontalSeries.Unit, (intervalVM.EndTime - intervalVM.StartTime) / intervalVM.NumberOfSteps);
        double _intervalStart = UnitsConverter.ConvertToUserUnits(
          Function.HorizontalSeries.Unit, intervalVM.StartTime);
        double _time = _intervalStart + _preStepIncrement;

        // On the step axis stepOffset keeps counting across intervals: 3 steps and then 2 give 1,
        // 2, 3, 4, 5. On the time axis each interval restarts from its own start time.
        for (int j = 1; j <= intervalVM.NumberOfSteps; j++)
        {
          if (HasHorizontalAxisStepUnit)
          {
            stepOffset++;
            functionSeriesHorizontal.Values.Add(stepOffset);
          }
          else
          {
            functionSeriesHorizontal.Values.Add(_time);
            _time += _preStepIncrement;
          }
        }
      }
    }

    /// <summary>
    /// Asks each interval view model to rebuild its construction definition view models. It is
    /// called after every change to the interval list and once in edit mode.
    /// </summary>
    public void UpdateAllIntervalConstructionDefinitionVMs()
    {
      foreach (var item in IntervalVMs)
      {
        item.UpdateIntervalConstructionDefinitionVMs();
      }
    }

    /// <summary>
    /// The model recomputes steps and times for all intervals. SelectedIntervalVM must be non-null,
    /// because it is dereferenced for the notifications below.
    /// </summary>
    public void UpdateStartTimes()
    {
      Task.UpdateStepsAndTime();
      // Only the selected interval is told about its new first step and start time. Other
      // intervals are not notified here.
      SelectedIntervalVM.RaisePropertyChanged(() => SelectedIntervalVM.FirstStep);
      SelectedIntervalVM.RaisePropertyChanged(() => SelectedIntervalVM.StartTime);
    }

    protected override bool OKCanExecute
    {
      // OK stays disabled while any interval error message is set.
      get { return ErrorMessage == null; }
    }

    public bool ValidateIntervals()
    {
      // Intervals are checked at warning level, and the first failure's message becomes
      // ErrorMessage.
      bool valid = AmTaskConstants.ValidateIntervals(ErrorType.Warning, Task.Intervals);
      ErrorMessage = (valid ? null : Validator.ErrorMessage);
      OKCommand.RaiseCanExecuteChanged();
      // Raising SelectedIntervalVM lets bindings on the selected interval read it again after
      // validation.
      RaisePropertyChanged(() => SelectedIntervalVM);
      return valid;
    }

    public void GenerateCourseFunctionWithRefresh()
    {
      GenerateCourseFunction();
      // The graph is only redrawn when the task dialog is open. The data is rebuilt either way.
      if (PreWindowManager.Instance?.TaskDialogIsOpen == true)
        PreWindowManager.Instance.TaskDialog.graphView.Refresh();
    }

    public override bool ValidateAll()
    {
      // The validated object is set only during the base check so that rules can see which task is
      // being validated.
      ActiveState.ValidatedObject = this.Task;
      bool valid = base.ValidateAll();
      ActiveState.ValidatedObject = null;

      // The call comes first so every part is validated even after an earlier one has failed.
      valid = ValidateIntervals() && valid;
      // Each interval view model runs its own full validation. All results are combined with AND,
      // so any single failure makes the result false.
      foreach (var intervalVM in IntervalVMs)
      {
        valid = intervalVM.ValidateAll() && valid;
      }
      return valid;
    }

    /// <summary>
    /// Creates every command once. Only interval delete and regression delete get a CanExecute, so
    /// UpdateCommands and Regressions_CollectionChanged re-evaluate only those.
    /// </summary>
    private void SetCommands()
    {
      this.IntervalAddCommand = new RelayCommand(IntervalAddExecute);
      this.IntervalInsertCommand = new RelayCommand(IntervalInsertExecute);
      this.IntervalCopyCommand = new RelayCommand(IntervalCopyExecute);
      this.IntervalDeleteCommand = new RelayCommand(IntervalDeleteExecute, IntervalDeleteCanExecute);
      this.IntervalUpCommand = new RelayCommand(IntervalUpExecute);
      this.IntervalDownCommand = new RelayCommand(IntervalDownExecute);
      this.BrowseCcsFilePathCommand = new RelayCommand(BroseCcsFilePathExecute);
      this.BrowseManualCalculateInPathCommand = new RelayCommand(BrowseManualCalculateInPathExecute);

      // Regression commands exist only for dynamic runs. Elsewhere they are null, and calling
      // RaiseCanExecuteChanged on them would fail.
      if (PreProject.Instance.AnalysisType == AnalysisType.Dynamic)
      {
        this.RegressionAddCommand = new RelayCommand(RegressionAddExecute);
        this.RegressionInsertCommand = new RelayCommand(RegressionInsertExecute);
        this.RegressionDeleteCommand = new RelayCommand(RegressionDeleteExecute, RegressionDeleteCanExecute);
      }
    }

    /// <summary>
    /// Opens a file dialog filtered to the project file extension. Cancelling leaves the path
    /// unchanged, and a picked file goes through the ExistingCcsFilePath setter so it is recorded.
    /// </summary>
    private void BroseCcsFilePathExecute(object param)
    {
      var dialog = new OpenFileDialog();
      dialog.Filter = $"ATENA Studio project file (*{Project.ProjectFileExtension})|*{Project.ProjectFileExtension}";
      if (dialog.ShowDialog() == true)
      {
        ExistingCcsFilePath = dialog.FileName;
      }
    }

    /// <summary>
    /// The label in the dialog filter follows the selected calculator. A calculator value without a
    /// case leaves the label empty.
    /// </summary>
    private void BrowseManualCalculateInPathExecute(object param)
    {
      var dialog = new OpenFileDialog();
      var name = string.Empty;
      switch (Calculator)
      {
        case CalculatorEnum.AtenaStudio:
        name = "ATENA Studio";
        break;
        case CalculatorEnum.AtenaWin:
        name = "AtenaWin";
        break;
        case CalculatorEnum.AtenaConsole:
        name = "ATENA Console";
        break;
      }

      // The pattern part always matches *.exe. A picked file goes through the
      // ManualCalculateInPath setter, which stores it as the manual path.
      dialog.Filter = $"{name} .exe file (*{".exe"})|*{".exe"}";
      if (dialog.ShowDialog() == true)
        ManualCalculateInPath = dialog.FileName;
    }

    /// <summary>
    /// Only the interval delete command has a CanExecute among the interval commands, so it is the
    /// only one re-evaluated.
    /// </summary>
    private void UpdateCommands()
    {
      this.IntervalDeleteCommand.RaiseCanExecuteChanged();
    }

    #endregion

    #region Event Handlers

    private void Intervals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Any change to the intervals refreshes the names, start times, delete enablement,
      // validation and plot, in that order, because the plot reads the updated times.
      AmIntervalConstants.NamesCollection = this.IntervalVMs.Select(i => i.Name).ToList();
      this.UpdateStartTimes();
      this.UpdateCommands();
      this.ValidateIntervals();
      this.GenerateCourseFunctionWithRefresh();
    }

    /// <summary>
    /// Re-evaluates regression delete after any add or remove, because it is enabled only above two
    /// regressions.
    /// </summary>
    private void Regressions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      this.RegressionDeleteCommand.RaiseCanExecuteChanged();
    }
		#endregion

		#endregion
  }
}
