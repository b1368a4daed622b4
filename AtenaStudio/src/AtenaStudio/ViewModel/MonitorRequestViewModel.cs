/*
 * Collects the settings of a monitor or plot request, turns them into an OUTPUT command text and
 * reports the outcome after the command runs. Apply stays disabled until the user has opened the
 * second tab. ApplyExecute then checks the name, ApplyOutputCommand hooks the analysis progress
 * event and hands over to the base class, and BuildOutputCommand stores the assembled text in
 * OutputCommand. The archive count found while the text is built is kept in a field, so the
 * progress handler can scale reported progress by it. When execution finishes,
 * OnCommandExecutionFinished closes the progress window, refreshes monitors and offers to save the
 * active step.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    public class MonitorRequestViewModel : DataRequestViewModel
    {
        private MonitorType monitorType;
        private String monitorName;
        private TrackingOptions selectedTrackingOption;

        /// <summary>
        /// Set once the second tab (index 1) has been selected and never cleared in this class;
        /// ApplyCanExecute requires it, so Apply cannot run before that tab was visited.
        /// </summary>
        private bool secondTabHasBeenShown;
        private bool importDataFromPreviousSteps;
        /// <summary>
        /// Number of result-file archives written into the last built command; it is set only when
        /// at least one archive is found, and the progress handler divides by it.
        /// </summary>
        private int archivesCount;

        protected virtual String ExecutionCancelledMessage
        {
            get { return "Monitor request was interrupted."; }
        }

        protected virtual String ExecutionErrorMessage
        {
            get { return "Monitor couldn't be created."; }
        }

        protected virtual String ExecutionDoneMessage
        {
            get { return "Monitor was successfully created."; }
        }

        public MonitorRequestViewModel()
            : base()
        {
            AvailableMonitorTypes = HelperFunctions.GetValuesOfEnum<MonitorType>(default(MonitorType));

            SelectedMonitorType = MonitorType.MonitorTimeDependent;
            SelectedTrackingOption = TrackingOptions.EachStep;
            MonitorName = String.Empty;
            // The defaults are a time-dependent monitor tracked each step, an empty name (which
            // ApplyExecute rejects) and archive import switched on, so RECORD gets the archive
            // supplement unless the user clears it.
            ImportDataFromPreviousSteps = true;
        }

        public Boolean ImportDataFromPreviousSteps
        {
            get { return importDataFromPreviousSteps; }
            set
            {
                if (importDataFromPreviousSteps != value)
                {
                    importDataFromPreviousSteps = value;
                    OnPropertyChanged("ImportDataFromPreviousSteps");
                }
            }
        }

        public String MonitorName
        {
            get { return monitorName; }
            set
            {
                if (monitorName != value)
                {
                    monitorName = value;
                    OnPropertyChanged("MonitorName");
                }
            }
        }

        public MonitorType[] AvailableMonitorTypes
        {
            get;
            private set;
        }

        public MonitorType SelectedMonitorType
        {
            get { return monitorType; }
            set
            {
                if (monitorType != value)
                {
                    monitorType = value;
                    OnPropertyChanged("SelectedMonitorType");
                }
            }
        }

        public TrackingOptions SelectedTrackingOption
        {
            get { return selectedTrackingOption; }
            set
            {
                if (selectedTrackingOption != value)
                {
                    selectedTrackingOption = value;
                    OnPropertyChanged("SelectedTrackingOption");
                }
            }
        }

        public override int SelectedTabIndex
        {
          get { return selectedTabIndex; }
          set
          {
            if (selectedTabIndex != value)
            {
              selectedTabIndex = value;

              // Reaching tab 1 unlocks Apply; raising ApplyCanExecute here lets bindings re-query
              // it at once instead of waiting for another change.
              if (selectedTabIndex == 1)
              {
                secondTabHasBeenShown = true;
                OnPropertyChanged("ApplyCanExecute");
              }

              OnPropertyChanged("SelectedTabIndex");
            }
          }
        }

        protected override void ApplyExecute()
        {
            // An empty or null name stops execution: the user is warned and sent back to tab 0,
            // and no command is built or run.
            if (String.IsNullOrEmpty(MonitorName))
            {
                WindowManager.ReportMessage("Please fill in monitor name.", "Monitor name was not specified",
                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                SelectedTabIndex = 0;
                return;
            }

            ApplyOutputCommand(true);
        }

        protected override void ApplyOutputCommand(bool canCancel)
        {
          // The progress handler is attached before the base call, so progress reported while the
          // command runs reaches it.
          Analysis.Current.TaskProgressChanged += new Action<RennoVex.TaskID, Int32, String, String>(analysis_TaskProgressChanged);
          base.ApplyOutputCommand(canCancel);
        }

        protected override bool ApplyCanExecute
        {
            get
            {
                // Both the base condition and a visit to the second tab must hold.
                return base.ApplyCanExecute && secondTabHasBeenShown;
            }
        }

        protected override void BuildOutputCommand()
        {
          StringBuilder text = new StringBuilder();

          text.Append("OUTPUT ");

          // The tracking option picks the numeric suffix and the trailing keyword, and the plot
          // type picks PLOT over MONITOR. Example: EachStep, a non-plot type and name m1 give
          // OUTPUT MONITOR_2 NAME "m1" EACH STEP.
          switch(SelectedTrackingOption)
          {
          case TrackingOptions.EachIteration:

              if (SelectedMonitorType == MonitorType.PlotTimeIndependent)
              {
                  text.Append("PLOT_1");
              }
              else
              {
                  text.Append("MONITOR_1");
              }
              text.Append(" NAME \"" + MonitorName + "\" EACH ITERATION");      
              break;

          case TrackingOptions.EachStep:
          // Any value other than EachIteration, including an unlisted one, falls through to the
          // each-step form.
          default:

              if (SelectedMonitorType == MonitorType.PlotTimeIndependent)
              {
                  text.Append("PLOT_2");
              }
              else
              {
                  text.Append("MONITOR_2");
              }
              text.Append(" NAME \"" + MonitorName + "\" EACH STEP");
              break;
          }

          // The data request text from the base class follows the name clause directly, with no
          // separator added here.
          text.Append(GetDataRequestString());

          text.AppendLine(" ");
          text.Append("RECORD");
          // With import on, the archive lines follow RECORD on new lines. If no step has a result
          // file, the helper adds nothing and only the line break remains.
          if (ImportDataFromPreviousSteps)
          {
              text.AppendLine(" ");
              appendArchiveUpdateText(text);
          }
          text.Append(" ;");

          OutputCommand = text.ToString();
        }

        protected override void OnProgressReportWindowCancelled(Object sender, EventArgs e)
        {
            base.OnProgressReportWindowCancelled(sender, e);
        }

        protected override void OnCommandExecutionFinished(Boolean success)
        {
          // The progress window is closed and dropped first, so the progress handler, which checks
          // it for null, stops updating it.
          if (progressReportWindow != null)
          {
              progressReportWindow.Close();
              progressReportWindow = null;
          }

          ExecutingCommand = false;

          if (success)
          {
            // Monitors are refreshed on every successful run, including a cancelled one, whose
            // monitor data may be partial.
            Analysis.Current.UpdateMonitors();

            // A cancelled but successful run skips the save question and closes the dialog as OK.
            if (executionCancelled)
            {
                WindowManager.ReportMessage(ExecutionCancelledMessage + Environment.NewLine + "Monitor data might be incomplete.",
                "Command execution has finished", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                DialogResult = true;
                return;
            }

            String saveMessage = ExecutionDoneMessage + Environment.NewLine + Environment.NewLine + "Do you want to save changes to result file?";

            if (MessageBoxResult.Yes == WindowManager.ReportMessage(saveMessage,
                "Command execution has finished", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
            {
                // The wait cursor is disposed in finally, so it is restored even if SaveModel
                // throws; a false result is reported as an unsaved change.
                WaitCursor waitCursor = new WaitCursor();
                Boolean saved = false;
                try
                {
                    saved = Analysis.Current.ActiveStep.SaveModel();
                }
                finally
                {
                    waitCursor.Dispose();
                }

                if ( saved )
                {
                    WindowManager.ReportMessage("Changes have been saved to result file.", "Monitor saved",
                        MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                }
                else
                {
                    WindowManager.ReportMessage("Changes were not saved to result file." + Environment.NewLine +
                        "(Result file access error or active step has no result file attached.)", "Monitor was not saved",
                        MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                }
            }
            // The monitor exists now, so the request dialog closes as OK.
            DialogResult = true;
          }
          else
          {
            WindowManager.ReportMessage(ExecutionErrorMessage + Environment.NewLine + "Details in Error window.", "Command execution has finished",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

            // On failure the dialog stays open, and the Error window is shown when a window
            // manager instance exists.
            if (WindowManager.CurrentInstance != null)
            {
                WindowManager.CurrentInstance.ShowWindow("Error");
            }
          }
        }

        protected void appendArchiveUpdateText(StringBuilder text)
        {
            // Collects the result files of steps up to and including the active step, ordered by
            // step number. Example: steps 1 to 3 all have files and step 2 is active, which gives
            // two archives, written as OUTPUT SUPLEMENT FROM 2 ARCHIVES followed by one quoted
            // path per line.
            String[] archives = Analysis.Current.Steps.Where(step => step.HasResultFile == true && step.Number <= Analysis.Current.ActiveStep.Number).OrderBy(step => step.Number).Select(step => step.ResultFile).ToArray();
            if (archives.Length == 0)
            {
                return;
            }
            archivesCount = archives.Length;
            text.AppendLine("OUTPUT SUPLEMENT FROM " + archivesCount + " ARCHIVES ");       
            foreach (String file in archives)
            {
                text.AppendLine("\"" + file + "\" ");
            }                    
        }

        void analysis_TaskProgressChanged(RennoVex.TaskID taskID, int location, string text1, string text2)    
        {
          if (progressReportWindow != null && archivesCount > 0)
          {
            // Progress is the reported location divided by the archive count, truncated to an
            // integer, so location 5 with 2 archives gives 2. Nothing is set while no window is
            // open or no archive was counted, which also avoids dividing by zero.
            int progress = (int)((double)location / archivesCount);
            progressReportWindow.SetProgress(progress);
          }
        }
    }
}
