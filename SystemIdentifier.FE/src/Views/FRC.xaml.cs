/*
 * Code-behind for a WPF page that runs FrcBusinessLogic iterations on a multilinear function, kept
 * as paired εf and σt/ft rows, and shows each iteration's load–displacement, crack–displacement
 * and crack–stress charts beside measured load–displacement data. Table is only assigned in Reset,
 * so Reset must run before Init. Init loads the initial model results and fills the three monitor
 * selectors, and Resume then restores the stored monitor choices. A run starts a background
 * FrcBusinessLogic call and a periodic Refresh loop, which re-reads iterations from the last known
 * one and updates the table, charts and progress bar; when the run finishes, the loop is cancelled
 * and one final Refresh is done.
 */
using System; 
using System.Collections.Generic; 
using System.Data; 
using System.Linq; 
using System.Threading;
using System.Threading.Tasks;
using System.Windows; 
using System.Windows.Controls; 

using SystemIdentifier.FE.ViewModels; 
using SystemIdentifier.DTO; 
using SystemIdentifier.Impl; 

using LiveCharts; 
using LiveCharts.Wpf; 


namespace SystemIdentifier.FE.Views
{
    /// <summary>FracFit page</summary>
    public partial class FRC : UserControl
    {
        private ProjectModel Project;
        /// <summary>
        /// Characteristic length returned by InitState; it scales εf into crack opening for
        /// plotting and matching.
        /// </summary>
        private double CharSize;
        /// <summary>
        /// Measured load–displacement pairs from InitState, drawn over the model's
        /// load–displacement chart.
        /// </summary>
        private Tuple<double, double>[] measuredLd;
        /// <summary>
        /// Set by Refresh when no iterations existed yet, which tells the view updates to build
        /// every series instead of replacing the last one.
        /// </summary>
        private bool shouldInitialize;
        /// <summary>
        /// Stops the periodic refresh loop. It is created for each run in ClickFrcFitter and
        /// cancelled by Reset and OnFinishedIterations.
        /// </summary>
        private CancellationTokenSource RefreshToken;

        /// <summary>
        /// The first column is the row label, and each iteration takes two rows (εf, then σt/ft),
        /// so half the row count is the number of function versions written.
        /// </summary>
        public DataTable       Table            { get; private set; }
        public PlotModel LoadDisplacementModel    { get; private set; } = new PlotModel();
        public PlotModel CrackDisplacementModel   { get; private set; } = new PlotModel();
        public PlotModel CrackStressModel         { get; private set; } = new PlotModel();
        public FRC()
        {
            InitializeComponent();
            DataContext = this;
        }
        public void Reset()
        {
            ld.Visibility       = 
            cd.Visibility       =
            cs.Visibility       = Visibility.Hidden; 
            dSelector.IsEnabled = 
            lSelector.IsEnabled =
            cSelector.IsEnabled = true;
            dSelector.SelectedIndex = 
            lSelector.SelectedIndex = 
            cSelector.SelectedIndex = -1;
            runNext  .IsEnabled     =
            frcButton.IsEnabled     =
            refreshButton.IsEnabled =
            suggestButton.IsEnabled = false;
            progress.Value          = 0;
            progressText.Text       = string.Empty;
            LoadDisplacementModel   .Reset();
            CrackDisplacementModel  .Reset();
            CrackStressModel        .Reset();
            Table                   = new DataTable();
            // Cancelling stops any periodic refresh loop still running for the previous project.
            if (RefreshToken != null && !RefreshToken.IsCancellationRequested)
            {
                RefreshToken.Cancel();
            }
        }
        /// <summary>
        /// Takes the values of data series 2 of output idx; idx is a selector index, so the
        /// selectors must index the same outputs list.
        /// </summary>
        private Microsoft.FSharp.Collections.FSharpList<double> MonitorValues (ModelResults res, int idx = 0)   => res.outputs[idx].data[2].values;
        private string                                          MonitorTitle  (int           idx)               => Project.InitialResults.outputs[idx].title;

        /// <summary>
        /// Finds, for each εf breakpoint of the latest iteration, the first crack sample whose |c /
        /// CharSize| (rounded to 4 places) reaches it, and returns the displacement at that sample.
        /// Breakpoints never reached are dropped. Example: CharSize 2, crack [0, 0.1, 0.5, 1.0]
        /// gives [0, 0.05, 0.25, 0.5]; breakpoints [0, 0.1, 0.5] hit indices 0, 2 and 3.
        /// </summary>
        IEnumerable<double> MatchCodsToDispValues(ModelResults res)
        {
            var crack   = MonitorValues(res, cSelector.SelectedIndex).ToList();
            var disp    = MonitorValues(res, dSelector.SelectedIndex);
            return Project.ModelIterations.Last().inputs.mlf.x.Select(
                x   => 
                    crack.FindIndex(c => !double.IsNaN(c) && x <= Math.Abs(Math.Round(c / CharSize, 4)))).Where(x => -1 != x).Select(
                i   =>
                    disp[i]);
        }

        FrcConfiguration FrcConfig()                                                                            => new FrcConfiguration(CharSize, dSelector.SelectedIndex, lSelector.SelectedIndex, cSelector.SelectedIndex);
        /// <summary>
        /// Iteration 0 is the initial function; iteration n reads ModelIterations[n - 1].
        /// </summary>
        void WriteToTable(int iteration = 0)                                                                    
        {
            var mlf = iteration == 0 ? Project.InitialResults.inputs.mlf : Project.ModelIterations[iteration - 1].inputs.mlf;
            WriteToTable(iteration, mlf);
        }
        void WriteToTable(int iteration, MultilinearFunction mlf)
        {
            var xLength = mlf.x.Length;
            // Number of data columns, which excludes the label column.
            var col     = Table.Columns.Count -1;
            if (xLength > col)
            {
                // Widens the table when this function has more breakpoints than any earlier one,
                // naming columns COD0, COD1 and so on. Shorter rows leave DBNull in the extra
                // cells.
                mlf.x.Skip(col).ToList().ForEach(s => { Table.Columns.Add($"COD{col}", typeof(double)); col++; });
                // The grid is rebound so that it picks up the new columns.
                table.ItemsSource = null;
                table.ItemsSource = Table.DefaultView;
            }
            Table.Rows.Add(new string[] { $"εf    ({iteration})" }.Concat(mlf.x.Cast<object>()).ToArray());
            Table.Rows.Add(new string[] { $"σt/ft ({iteration})" }.Concat(mlf.y.Cast<object>()).ToArray());
        }
        void SetRunNextOption()
        {
            runNext.IsEnabled   = true;
            // Caps further iterations at what remains of MaxIter and clamps the current value to
            // that cap.
            runNext.MaxValue    = Project.MaxIter - Project.ModelIterations.Length;
            runNext.Value       = Math.Min(runNext.Value, runNext.MaxValue);
        }

        /// <summary>FRC page old view initialiser refresh</summary>
        public void Init(ProjectModel project)
        {
            Project                 = project;
            // Reads the initial results, the stored monitor configuration and the measured data in
            // one call.
            var (results, frcConfig, measured) = FrcBusinessLogic.InitState(ProjectModel.Configuration(Project));
            Project.InitialResults  = results;
            CharSize                = frcConfig.charSize;
            measuredLd              = measured;
            epsInfo.Text            = $"L_ch: {CharSize}";
            errInfo.Text            = $"Target error: {Project.TargetError * 100}%";
            // All three selectors list the same output titles, so a selected index is also an
            // index into outputs.
            cSelector.ItemsSource       =
            lSelector.ItemsSource       =
            dSelector.ItemsSource       = Project.InitialResults.outputs.Select(x => x.title).ToArray();

            PlotInitialCrackStress();
            Resume(frcConfig);
        }

        private void Resume(FrcConfiguration frcConfig)
        {
            dSelector.SelectedIndex = frcConfig.dispIdx;
            lSelector.SelectedIndex = frcConfig.loadIdx;
            cSelector.SelectedIndex = frcConfig.crackIdx;
            // frcButton is enabled only by EnableRunOptions, which runs once all three monitors
            // are chosen. Only then are the selectors locked and the stored iterations loaded.
            if (frcButton.IsEnabled)
            {
                dSelector.IsEnabled = 
                cSelector.IsEnabled = 
                lSelector.IsEnabled = false;
                Refresh();
                SetRunNextOption();
            }
        }

        private void PlotInitialCrackStress()
        {
            // Adds the label column before the first row pair is written.
            Table.Columns.Add("Value (iteration)", typeof(string));
            WriteToTable();
            PlotCrackStress(Project.InitialResults.inputs.mlf);
        }

        #region Refresh and view updates methods

        /// <summary>
        /// Example: n = 3, err = 0.04567 gives "Iteration 3 (Error: 4.6%)".
        /// </summary>
        internal static string IterationLabel(int n, double err) => $"Iteration {n} (Error: {Math.Round(err * 100, 1)}%)";

        /// <summary>
        /// Re-fetches from the last known iteration, since that one may have been partial at the
        /// previous refresh. A sender is present only when the periodic loop calls this, and it
        /// marks the progress bar as running.
        /// </summary>
        void Refresh(object sender = null, RoutedEventArgs e = null)
        {
            shouldInitialize    = Project.ModelIterations.Length == 0;
            var startRun        = Project.ModelIterations.Length - 1;
            var startIdx        = Math.Max(0, startRun);
            if (RetreiveLatestData(startIdx))
            {
                UpdateRightSideView(startIdx);
                UpdateLeftSideView(startIdx);
                DrawSections(startIdx);
                UpdateProgressBar(sender != null);
            }
        }

        void UpdateProgressBar(bool isRunning)
        {
            progressText.Text = isRunning ? $"Running Iteration {Project.ModelIterations.Length}/{Project.MaxIter}" : $"Completed {Project.ModelIterations.Length}/{Project.MaxIter} Iterations";
            // While running, shows how many samples the latest iteration has relative to the
            // initial run, using integer division: 45 of 120 samples gives 37. Otherwise it shows
            // completed iterations against MaxIter.
            progress.Value    = isRunning ? MonitorValues(Project.ModelIterations.Last()).Length * 100 / MonitorValues(Project.InitialResults).Length : Project.ModelIterations.Length * 100 / Project.MaxIter;
        }

        void UpdateRightSideView(int startIdx)
        {
            // After this, startIdx equals the iteration count from before the fetch in both cases.
            // A larger count means new iterations arrived, so the latest function is plotted.
            if (!shouldInitialize)
            {
                startIdx++;
            }
            if (Project.ModelIterations.Length != startIdx)
            {
                PlotCrackStress(Project.ModelIterations.Last().inputs.mlf);
            }
            // Index of the last written iteration. Example: 6 rows means iterations 0–2, so cur is
            // 2; with 4 iterations the loop writes 3 and then 4.
            var cur = Table.Rows.Count / 2 - 1;
            while (Project.ModelIterations.Length > cur)
            {
                WriteToTable(cur += 1);
            }
        }
        void UpdateLeftSideView(int startIdx)
        {
            // The iteration at startIdx already has series from the previous refresh, so it is
            // replaced, not added. The increment makes the loop below add only newer iterations.
            // Labels are 1-based.
            if (!shouldInitialize)
            {
                var lastRunResults = Project.ModelIterations[startIdx];
                var iterName       = IterationLabel(++startIdx, lastRunResults.errorEval.Value);
                LoadDisplacementModel.UpdateLastSeries(MonitorValues(lastRunResults, dSelector.SelectedIndex), MonitorValues(lastRunResults, lSelector.SelectedIndex), iterName);
                CrackDisplacementModel.UpdateLastSeries(MonitorValues(lastRunResults, dSelector.SelectedIndex), MonitorValues(lastRunResults, cSelector.SelectedIndex).Select(Math.Abs), iterName);
            }
            Project.ModelIterations.Skip(startIdx).ToList().ForEach(i => {
                var iterName = IterationLabel(++startIdx, i.errorEval.Value);
                LoadDisplacementModel.AddSeries(MonitorValues(i, dSelector.SelectedIndex), MonitorValues(i, lSelector.SelectedIndex), iterName);
                CrackDisplacementModel.AddSeries(MonitorValues(i, dSelector.SelectedIndex), MonitorValues(i, cSelector.SelectedIndex).Select(Math.Abs), iterName);
            });
            // NaN lets LiveCharts choose the Y range again for the grown data.
            ld.AxisY[0].MaxValue = double.NaN;
        }

        private void DrawSections(int startIdx)
        {
            var length = Project.ModelIterations.Length;
            // Runs when at least one iteration finished beyond the re-fetched one, or on the first
            // fill. Example: startIdx 2 with 4 iterations redraws, but with 3 it does not.
            if (1 < length - startIdx || shouldInitialize)
            {
                // Uses the second-to-last iteration, or the initial results if there is none, to
                // place the latest function's breakpoints on its displacement axis.
                var prev = 1 < length ? Project.ModelIterations[length - 2] : Project.InitialResults;
                var x = MatchCodsToDispValues(prev);
                // Passes 0.1% of that run's displacement range to GenerateVerticalSections with
                // the matched displacements.
                var d = Math.Abs(MonitorValues(prev, dSelector.SelectedIndex).Max() - MonitorValues(prev, dSelector.SelectedIndex).Min()) * .001;
                LoadDisplacementModel.GenerateVerticalSections(d, x);
                CrackDisplacementModel.GenerateVerticalSections(d, x);
            }
        }
        private bool RetreiveLatestData(int startIdx)
        {
            try
            {
                var newRes = FrcBusinessLogic.GetProjectState(ProjectModel.Configuration(Project), FrcConfig(), startIdx);
                // Keeps iterations before `startIdx` and replaces the rest with the fresh state.
                // An exception or an empty result leaves the iterations and the views untouched.
                if (newRes.Length == 0) { return false; }
                Project.ModelIterations = Project.ModelIterations.Take(startIdx).Concat(newRes).ToArray();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Initialize plots

        private void OnDisplacementMonitorChange(object sender, RoutedEventArgs e)
        {
            // Both charts use the displacement monitor, so both are rebuilt.
            PlotLD(sender, e);
            PlotCD(sender, e);
        }

        private void PlotCrackStress(MultilinearFunction mlf)
        {
            // Plots σt/ft against crack opening. Example: εf 0.05 with CharSize 2 gives 0.1.
            CrackStressModel.InitPlot(mlf.y, mlf.x.Select(p => p * CharSize), "σt/ft", "COD = εf * L_ch", Project.ModelIterations.Length, "Initial");
            if (-1 != dSelector.SelectedIndex && -1 != cSelector.SelectedIndex)
            {
                // Copies the crack–displacement chart's upper Y bound so both charts share that
                // scale.
                CrackStressModel.YAxis[0].MaxValue = CrackDisplacementModel.YAxis[0].MaxValue;
            }
            cs.Visibility = Visibility.Visible;
        }

        private void PlotLD(object sender, RoutedEventArgs e)
        {
            if (-1 != dSelector.SelectedIndex && -1 != lSelector.SelectedIndex)
            {
                InitLdPlot();
                if (-1 != cSelector.SelectedIndex)
                {
                    EnableRunOptions();
                }
                ld.Visibility = Visibility.Visible;
            }
        }

        private void EnableRunOptions()
        {
            frcButton.IsEnabled = suggestButton.IsEnabled = true;
            SetRunNextOption();
        }

        private void InitLdPlot()
        {
            var disp = MonitorValues(Project.InitialResults, dSelector.SelectedIndex);
            LoadDisplacementModel.InitPlot(disp, MonitorValues(Project.InitialResults, lSelector.SelectedIndex), MonitorTitle(dSelector.SelectedIndex), MonitorTitle(lSelector.SelectedIndex), 0, "Initial");
            // Above 1000 measured points, CalculateTargetValues reduces the data to (disp index,
            // value) pairs, which are placed at the model's displacement for that index.
            if (1000 < measuredLd.Length)
            {
                var xy = FrcBusinessLogic.CalculateTargetValues(measuredLd, disp).Select(i => Tuple.Create(disp[i.Item1], i.Item2));
                LoadDisplacementModel.InsertMeasuredXySeries(xy);
            }
            else
            {
                LoadDisplacementModel.InsertMeasuredXySeries(measuredLd);
            }
        }

        private void PlotCD(object sender, RoutedEventArgs e)
        {
            if (-1 != dSelector.SelectedIndex && -1 != cSelector.SelectedIndex)
            {
                // Crack values are plotted as magnitudes, as they are in MatchCodsToDispValues and
                // the iteration series.
                var crackV = MonitorValues(Project.InitialResults, cSelector.SelectedIndex).Select(Math.Abs);
                CrackDisplacementModel.InitPlot(MonitorValues(Project.InitialResults, dSelector.SelectedIndex), crackV, MonitorTitle(dSelector.SelectedIndex), MonitorTitle(cSelector.SelectedIndex), 0, "Initial");
                cd.Visibility = Visibility.Visible;
                if (-1 != lSelector.SelectedIndex)
                {
                    EnableRunOptions();
                }
                CrackStressModel.YAxis[0].MaxValue = CrackDisplacementModel.YAxis[0].MaxValue;
            }
        }

        #endregion

        #region Button Events

        void OnFinishedIterations(string path)
        {
            // Acts only if the page is visible, the run that set refreshButton is still active,
            // and the project has not changed while the run was awaited.
            if (IsVisible && refreshButton.IsEnabled && path.Equals(Project.InpPath))
            {
                refreshButton.IsEnabled = false; 
                RefreshToken.Cancel();
                // Called without a sender, so the progress bar shows completed iterations.
                Refresh();
                // Re-enables running only while iterations remain and the last error is above
                // target. With no iterations, the lifted comparison is false.
                if (Project.ModelIterations.Length < Project.MaxIter && Project.ModelIterations.LastOrDefault()?.errorEval.Value > Project.TargetError)
                {
                    EnableRunOptions();
                }
            }
        }

        void ClickFrcFitter(object sender, RoutedEventArgs e)
        {
            table.IsReadOnly            = true;
            refreshButton.IsEnabled     = true;
            cSelector.IsEnabled         =
            lSelector.IsEnabled         =
            dSelector.IsEnabled         =
            runNext.IsEnabled           =
            frcButton.IsEnabled         = false;
            // Passes the chosen iteration count to the project before the run starts.
            Project.ConsecutiveIter     = runNext.Value;
            // Must be created before RunPeriodicUpdate reads it and before OnFinishedIterations
            // cancels it.
            RefreshToken                = new CancellationTokenSource();
            RunPeriodicUpdate(sender);
            SafeRunFrc();
        }

        async void SafeRunFrc()
        {
            // Config and path are read before the background run starts; the path later confirms
            // the result still belongs to this project.
            var config  = FrcConfig();
            var path    = Project.InpPath;
            try
            {
                // If suggestButton is still enabled, the user did not take a suggestion, so the
                // full iteration run is used. Otherwise the edited suggestion in the last two
                // table rows seeds the next iterations.
                if (suggestButton.IsEnabled)
                {
                    suggestButton.IsEnabled = false;
                    await Task.Run(() => FrcBusinessLogic.RunFrcIterations(ProjectModel.Configuration(Project), config));
                }
                else
                {
                    await Task.Run(() => FrcBusinessLogic.RunNextIterations(
                                        ProjectModel.Configuration(Project), 
                                        config, LastTableRowsToMlf()));
                }
            }
            catch(Exception e)
            {
                MessageBox.Show($"Encountered error while running: {e.Message}", "APIS FRC", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Runs after both success and failure, so the controls and the refresh loop are always
            // settled.
            OnFinishedIterations(path);
        }

        void ClickSuggestButton(object sender, RoutedEventArgs e)
        {
            // Disabling suggestButton also makes the next SafeRunFrc continue from the table's
            // last rows.
            suggestButton.IsEnabled =
            cSelector   .IsEnabled  =
            lSelector   .IsEnabled  =
            dSelector   .IsEnabled  = false;
            var rowCount =  Table.Rows.Count;
            // The suggestion is written as the next iteration's row pair, which LastTableRowsToMlf
            // later reads back.
            WriteToTable(Project.ModelIterations.Length + 1, FrcBusinessLogic.SuggestNextMlf(ProjectModel.Configuration(Project), FrcConfig()));
            table.UpdateLayout();
            // Only the newly suggested row pair stays editable. UpdateLayout comes first, so the
            // visible row containers exist before they are disabled; rows the grid has not realized
            // have no container and are skipped.
            while (0 <= --rowCount) 
            {
                if (table.ItemContainerGenerator.ContainerFromIndex(rowCount) is DataGridRow row) row.IsEnabled = false;
            }
            table.IsReadOnly = false;
        }

        private MultilinearFunction LastTableRowsToMlf()
        {
            // Drops the label cell and the DBNull cells that pad functions shorter than the table,
            // then casts the rest to double.
            double[] vals (DataRow row) => row.ItemArray.Skip(1).Where(v => !DBNull.Value.Equals(v)).Cast<double>().ToArray();
            // The last two rows are the εf and σt/ft rows of the most recent function. The initial
            // function's id is reused.
            var row = Table.Rows.Count - 2;
            return new MultilinearFunction(Project.InitialResults.inputs.mlf.id, vals(Table.Rows[row]), vals(Table.Rows[row + 1]));
        }

        async void RunPeriodicUpdate(object sender)
        {
            // The loop reads the RefreshToken field on each pass, not a captured token, so it
            // follows whichever source the field holds. Cancellation is seen only after a delay
            // ends.
            await Task.Delay(1000);
            while (!RefreshToken.Token.IsCancellationRequested)
            {
                // Unticking the checkbox pauses refreshing without ending the loop.
                if (refreshCheckBox.IsChecked.Value)
                {
                    Refresh(sender);
                }
                await Task.Delay(9000);
            }
        }

        #endregion
    }
}
