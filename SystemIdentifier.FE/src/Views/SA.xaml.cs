/*
 * Drives a WPF view for a sensitivity analysis (SA) and the iterative model runs that follow it.
 * Init loads the project's initial results, measured points and stored SA configuration, builds
 * the parameter and iteration tables, and Resume restores any earlier progress. RunSa queues the
 * generated SA simulations, and RunNextIterations hands iterations to
 * SensitivityAnalysisBusinessLogic on a background task. During either run, a polling loop guarded
 * by RefreshToken and the refresh button pull partial results into Project, the tables and the two
 * charts. The finishing handlers stop polling, refresh once more and offer further runs only if
 * the run still belongs to the current project path.
 */
using LiveCharts;
using LiveCharts.Wpf;
using SystemIdentifier.DTO;
using SystemIdentifier.FE.ViewModels;
using SystemIdentifier.Impl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SystemIdentifier.FE.Views
{
    /// <summary>
    /// Interaction logic for SA.xaml
    /// </summary>
    public partial class SA : UserControl
    {
        /// <summary>
        /// Set by Init and read by most other members; its InitialResults, SaResults and
        /// ModelIterations are replaced here as results arrive, so Init must run before any run,
        /// refresh or plot handler.
        /// </summary>
        private ProjectModel Project;
        /// <summary>
        /// Measured x-y points from InitState; plotted as they are up to 1000 points, above that
        /// drawn on the calculated x values.
        /// </summary>
        private Tuple<double, double>[] measuredXy;
        /// <summary>
        /// True when a refresh starts with no iterations yet, which tells UpdateXyView to add every
        /// series instead of replacing the last one.
        /// </summary>
        private bool shouldInitialize = false;
        /// <summary>
        /// Cancelling it ends RunPeriodicUpdate; each run creates a new source.
        /// </summary>
        private CancellationTokenSource RefreshToken;

        public DataTable Table { get; private set; }
        public DataTable ParamTable { get; private set; }

        public PlotModel XyModel { get; private set; } = new PlotModel();
        public PlotModel SaModel { get; private set; } = new PlotModel();

        public SA()
        {
            InitializeComponent();
            // Makes this control the binding source, so the public properties are what the XAML
            // binds to.
            DataContext = this;
        }

        public void Reset()
        {
            sa.Visibility = xy.Visibility = Visibility.Collapsed;
            xSelector.IsEnabled = ySelector.IsEnabled = iSelector.IsEnabled = saButton.IsEnabled = true;
            xSelector.SelectedIndex = ySelector.SelectedIndex = iSelector.SelectedIndex = -1;
            refreshButton.IsEnabled = runButton.IsEnabled = suggestButton.IsEnabled =
                runNext.IsEnabled = false;
            progress.Value = 0;
            progressText.Text = string.Empty;

            XyModel.Reset();
            SaModel.Reset();
            // The new tables are not bound to the grids here; InitTables binds them again on the
            // next Init.
            Table = new DataTable();
            ParamTable = new DataTable();

            // Stops any running polling loop; a null or already cancelled source is left alone.
            if (RefreshToken != null && !RefreshToken.IsCancellationRequested)
                RefreshToken.Cancel();
        }

        private string MonitorTitle(int idx) => Project.InitialResults.outputs[idx].title;
        /// <summary>
        /// Reads the third data series of output idx; the default of 0 is what UpdateProgressBar
        /// uses to measure a run's progress.
        /// </summary>
        private Microsoft.FSharp.Collections.FSharpList<double> MonitorValues(ModelResults res, int idx = 0) =>
            res.outputs[idx].data[2].values;

        private SaConfiguration SaConfig()
        {
            // Rebuilt from ParamTable on each call, so edits made in the parameter grid are picked
            // up; x and y are -1 while nothing is selected.
            var vars = ParamTable.Rows.OfType<DataRow>().Select(r => TableRowToVariable(r)).ToArray();
            return new SaConfiguration(xSelector.SelectedIndex, ySelector.SelectedIndex, sampleCount.Value, vars);
        }

        private void SetRunNextOption()
        {
            runNext.IsEnabled = true;
            // Example: MaxIter 20 with 5 iterations done allows at most 15 more, and a value of 30
            // is lowered to 15.
            runNext.MaxValue = Project.MaxIter - Project.ModelIterations.Length;
            runNext.Value = Math.Min(runNext.Value, runNext.MaxValue);
        }

        public void Init(ProjectModel project)
        {
            Project = project;
            // InitState returns the initial model results, the stored SA configuration and the
            // measured points as one tuple.
            var (initResults, saConfig, initMeasured) = SensitivityAnalysisBusinessLogic.InitState(ProjectModel.Configuration(Project));

            Project.InitialResults = initResults;
            measuredXy = initMeasured;
            // TargetError is a fraction, so 0.05 shows as 5%.
            errInfo.Text = $"Target error: {Project.TargetError * 100}%";

            var axisTitles = Project.InitialResults.outputs.Select(x => x.title).ToArray();
            xSelector.ItemsSource = ySelector.ItemsSource = axisTitles;
            iSelector.ItemsSource = Project.InitialResults.inputs.names;

            // The tables must exist before Resume, because SaConfig and Refresh read ParamTable
            // and Table.
            InitTables(saConfig);

            Resume(saConfig);
        }

        private async void Resume(SaConfiguration saConfig)
        {
            // The selections are restored first because SafeSaState builds its configuration from
            // them.
            xSelector.SelectedIndex = saConfig.xIdx;
            ySelector.SelectedIndex = saConfig.yIdx;
            sampleCount.Value = saConfig.samplesPerInput;
            Project.SaResults = await SafeSaState();
            // A non-empty result means an earlier SA finished, so the SA step is shown as complete
            // and cannot be started again.
            if (Project.SaResults != null && Project.SaResults.Length != 0)
            {
                saButton.IsEnabled = false;
                saBackground.Text = "";
                inputsTabs.SelectedIndex = 1;
                progressText.Text = "Completed Sensitivity Analysis";
                progress.Value = 100;
            }
            if (-1 != saConfig.xIdx && -1 != saConfig.yIdx) // client was probably closed while iterating
            {
                // Both axes chosen means iterations were set up before, so the axes are locked and
                // the latest iteration data is reloaded.
                xSelector.IsEnabled = ySelector.IsEnabled = false;
                iSelector.SelectedIndex = 0; // triggers plotting of the local sa
                Refresh();
                EnableRunOptions();
                paramTable.IsReadOnly = true;
            }
        }

        private Task<Tuple<string, Microsoft.FSharp.Collections.FSharpList<ModelResults>>[]> SafeSaState()
        {
            var config = SaConfig();
            // SaConfig reads WPF controls, so it is evaluated on the UI thread before the work
            // moves to the thread pool.
            return Task.Run(() => SensitivityAnalysisBusinessLogic.GetSaState(ProjectModel.Configuration(Project), config).ToArray());
        }

        /// <summary>
        /// Fetches iterations from startIdx onward off the UI thread; any exception becomes null,
        /// which callers treat as no new data.
        /// </summary>
        private async Task<ModelResults[]> RetreiveLatestData(int startIdx)
        {
            var saConfig = SaConfig();
            try
            {
                return await Task.Run(() => SensitivityAnalysisBusinessLogic.GetProjectState(ProjectModel.Configuration(Project), saConfig, startIdx));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Example: n 3 and err 0.1234 give "Iteration 3 (Error: 12.3%)".
        /// </summary>
        internal static string Title(int n, double err) => $"Iteration {n} (Error: {Math.Round(err * 100, 1)}%)";

        private void UpdateXyView(int startIdx)
        {
            // When iterations existed before this refresh, the one at startIdx was already drawn
            // as the last series and was fetched again, so its series is replaced; ++startIdx both
            // gives the 1-based title and moves past it.
            if (!shouldInitialize)
            {
                var r = Project.ModelIterations[startIdx];
                XyModel.UpdateLastSeries(MonitorValues(r, xSelector.SelectedIndex), MonitorValues(r, ySelector.SelectedIndex), Title(++startIdx, r.errorEval.Value));
            }
            // Example: with 3 earlier iterations startIdx is 2, that series is retitled Iteration
            // 3, and fetched indices 3 and 4 are added as Iteration 4 and Iteration 5.
            Project.ModelIterations.Skip(startIdx).ToList().ForEach(i =>
                XyModel.AddSeries(MonitorValues(i, xSelector.SelectedIndex), MonitorValues(i, ySelector.SelectedIndex), Title(++startIdx, i.errorEval.Value)));
            // NaN removes a fixed maximum so the y axis scales to the new data.
            xy.AxisY[0].MaxValue = double.NaN;
        }

        private void UpdateRightSideView()
        {
            // Row 0 holds the initial inputs, so the row count minus one is the number of
            // iterations already written, a row added by the suggest step included.
            var idx = Table.Rows.Count - 1;
            while (Project.ModelIterations.Length > idx)
            {
                // Example: 3 rows and 5 iterations write rows 3, 4 and 5 from iterations 2, 3 and
                // 4.
                WriteToTable(Table, ++idx, Project.ModelIterations[idx - 1].inputs.values);
            }
        }

        private async void Refresh(object sender = null, RoutedEventArgs e = null)
        {
            // The last known iteration is fetched again because it may have been incomplete; Take
            // keeps only the iterations before it.
            shouldInitialize = Project.ModelIterations.Length == 0;
            var startIdx = Math.Max(0, Project.ModelIterations.Length - 1);
            var newData = await RetreiveLatestData(startIdx);
            if (newData == null || newData.Length == 0) { return; }
            Project.ModelIterations = Project.ModelIterations.Take(startIdx).Concat(newData).ToArray();
            UpdateRightSideView();
            UpdateXyView(startIdx);
            // A non-null sender comes from the polling loop or the refresh button during a run and
            // selects the running progress text.
            UpdateProgressBar(sender != null);
        }

        /// <summary>
        /// Same steps as Refresh, but it returns a Task so OnFinishedIterations can wait for it
        /// before reading the count; called without a sender, it reports completed iterations.
        /// </summary>
        private async Task TaskRefresh(object sender = null, RoutedEventArgs e = null)
        {
            shouldInitialize = Project.ModelIterations.Length == 0;
            var startIdx = Math.Max(0, Project.ModelIterations.Length - 1);
            var newData = await RetreiveLatestData(startIdx);
            if (newData == null || newData.Length == 0) { return; }
            Project.ModelIterations = Project.ModelIterations.Take(startIdx).Concat(newData).ToArray();
            UpdateRightSideView();
            UpdateXyView(startIdx);
            UpdateProgressBar(sender != null);
        }

        private void UpdateProgressBar(bool isRunning)
        {
            progressText.Text = isRunning ?
                $"Running Iteration {Project.ModelIterations.Length}/{Project.MaxIter}" :
                $"Completed {Project.ModelIterations.Length}/{Project.MaxIter} Iterations";
            // While running, progress is the share of the initial monitor series the last
            // iteration has reached, e.g. 100 of 400 points gives 25; otherwise it is finished
            // iterations over MaxIter, e.g. 5 of 20 gives 25, both with integer division.
            progress.Value = isRunning ?
                (MonitorValues(Project.ModelIterations.Last()).Length * 100) / MonitorValues(Project.InitialResults).Length :
                (Project.ModelIterations.Length * 100) / Project.MaxIter;
        }

        private async void RefreshSaView(object sender = null, RoutedEventArgs e = null)
        {
            // SA results are reloaded only while the SA is in progress, meaning no iterations yet
            // and refresh enabled.
            if (Project.ModelIterations.Length == 0 && refreshButton.IsEnabled)
                Project.SaResults = await SafeSaState();
            if (-1 != iSelector.SelectedIndex && -1 != xSelector.SelectedIndex && -1 != ySelector.SelectedIndex) { PlotSa(); }
            var idx = SensitivityAnalysisBusinessLogic.SaProgressCount(ProjectModel.Configuration(Project));
            // Example: 30 finished simulations with 10 samples for each of 6 parameters give
            // 30*100/60 = 50.
            progress.Value = (idx * 100) / (sampleCount.Value * Project.InitialResults.inputs.parameters.Length);
        }

        private void PlotSa()
        {
            // The chart is hidden first and shown again only if the selected input has at least
            // one result.
            sa.Visibility = Visibility.Collapsed;
            var idx = iSelector.SelectedIndex;
            // Each SaResults entry pairs a string with the results for one input, in the same
            // order as iSelector.
            if (idx < Project.SaResults.Length && 0 < Project.SaResults[idx].Item2.Length)
            {
                var results = Project.SaResults[idx].Item2;
                var xCalc = MonitorValues(results[0], xSelector.SelectedIndex);
                // The first result starts the plot; each title shows the selected input's value in
                // that run to three significant digits and its error in percent.
                SaModel.InitPlot(xCalc, MonitorValues(results[0], ySelector.SelectedIndex),
                                         MonitorTitle(xSelector.SelectedIndex), MonitorTitle(ySelector.SelectedIndex), 0,
                                         string.Format("{0}={1} (Error: {2}%)", iSelector.SelectedItem, results[0].inputs.values[idx].ToString("G3"), Math.Round(results[0].errorEval.Value * 100, 1)));

                // Above 1000 measured points, CalculateTargetValues yields pairs whose first item
                // indexes xCalc, so the measured series is drawn on the calculated x values.
                if (1000 < measuredXy.Length)
                {
                    var calcMeased = SensitivityAnalysisBusinessLogic.CalculateTargetValues(measuredXy, xCalc).Select(i => Tuple.Create(xCalc[i.Item1], i.Item2));
                    SaModel.InsertMeasuredXySeries(calcMeased);
                }
                else
                {
                    SaModel.InsertMeasuredXySeries(measuredXy);
                }

                results.Skip(1).ToList().ForEach(i => SaModel.AddSeries(MonitorValues(i, xSelector.SelectedIndex), MonitorValues(i, ySelector.SelectedIndex),
                                                                        string.Format("{0}={1} (Error: {2}%)", iSelector.SelectedItem, i.inputs.values[idx].ToString("G3"), Math.Round(i.errorEval.Value * 100, 1))));
                sa.AxisY[0].MaxValue = double.NaN;
                sa.Visibility = Visibility.Visible;
            }
        }

        private void PlotXy(object sender, RoutedEventArgs e)
        {
            if (-1 != xSelector.SelectedIndex && -1 != ySelector.SelectedIndex)
            {
                InitMeasPlot();
                xy.Visibility = Visibility.Visible;

                // Run options are offered only once the progress bar shows a finished step.
                if (100 == progress.Value)
                    EnableRunOptions();
            }
        }

        /// <summary>
        /// Reads the last iteration row, which after the suggest step holds the suggested inputs as
        /// the user edited them.
        /// </summary>
        private Inputs LastTableRowToInputs()
        {
            // Skips the Iteration column and blank cells; Zip then pairs the values with the input
            // names in column order and stops at the shorter sequence.
            IEnumerable<double> vals(DataRow row) => row.ItemArray.Skip(1).Where(v => !DBNull.Value.Equals(v)).Cast<double>();
            return Inputs.NewParameters(Project.InitialResults.inputs.names.Zip(vals(Table.Rows[Table.Rows.Count-1]), (k, v) => Tuple.Create(k, v)).ToArray());
        }

        private Variable TableRowToVariable(DataRow row)
        {
            // Column 0 is the name, columns 1 to 3 keep the lower bound, value, upper bound order
            // set in InitTables; a blank cell holds DBNull and makes the cast throw.
            var vals = row.ItemArray.Skip(1).Cast<double>().ToArray();
            return new Variable(row.ItemArray[0].ToString(), vals[0], vals[1], vals[2]);
        }

        private async void RunNextIterations(object sender, RoutedEventArgs e)
        {
            // The refresh button gives manual updates through Refresh while the iterations run.
            refreshButton.Click += Refresh;
            table.IsReadOnly = refreshButton.IsEnabled = true;
            xSelector.IsEnabled = ySelector.IsEnabled = runButton.IsEnabled = runNext.IsEnabled = false;

            Project.ConsecutiveIter = runNext.Value;
            RefreshToken = new CancellationTokenSource();
            // The polling loop passes this handler's sender, so Refresh shows progress within the
            // running iteration.
            RunPeriodicUpdate(() => Refresh(sender, e));

            // Captured so OnFinishedIterations can tell whether the project changed during the
            // run.
            var path = Project.InpPath;
            var saConfig = SaConfig();
            try
            {
                // ClickSuggestButton disables this button, so an enabled button means no
                // suggestion was taken and the business logic picks the inputs; otherwise the
                // edited last table row is used.
                if (suggestButton.IsEnabled)
                {
                    suggestButton.IsEnabled = false;
                    await Task.Run(() => SensitivityAnalysisBusinessLogic.RunSaIterations(ProjectModel.Configuration(Project), saConfig));
                }
                else
                {
                    await Task.Run(() => SensitivityAnalysisBusinessLogic.RunNextSaIterations(ProjectModel.Configuration(Project), saConfig, LastTableRowToInputs()));
                }
            }
            catch (Exception ex)
            {
                // The error is reported and the finishing checks below still run.
                MessageBox.Show($"Encountered error while running: {ex.Message}", "APIS SA", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            await OnFinishedIterations(path).ConfigureAwait(false);
        }

        private async void RunSa(object sender, RoutedEventArgs e)
        {
            saButton.IsEnabled = false;
            paramTable.IsReadOnly = true;

            saBackground.Text = "No results yet";
            // Kept in a variable so the same delegate can be removed once the queue finishes.
            RoutedEventHandler handler = new RoutedEventHandler(RefreshSaView);
            refreshButton.Click += handler;
            refreshButton.IsEnabled = true;
            RefreshToken = new CancellationTokenSource();
            RunPeriodicUpdate(() => RefreshSaView());

            var path = Project.InpPath;
            var sims = SensitivityAnalysisBusinessLogic.GenerateSimulationsForSensitivityAnalysis(ProjectModel.Configuration(Project), SaConfig());
            progressText.Text = "Running Sensitivity Analysis";
            // Awaits the whole queue of generated simulations, passing the user's parallel limit.
            await tabConsole.RunAllInQueue(sims, maxParallel.Value);
            refreshButton.Click -= handler;
            OnFinishedSa(path);
        }

        private void InitTable()
        {
            // The iteration number comes first, then one double column per input in the order of
            // the input names.
            Table.Columns.Add("Iteration", typeof(int));
            Project.InitialResults.inputs.names.ToList().ForEach(n => Table.Columns.Add(n, typeof(double)));
            // Try fix for iterations not triggering change in the view
            table.ItemsSource = null;
            table.ItemsSource = Table.DefaultView;
            // Row 0 is the initial inputs; UpdateRightSideView and ClickSuggestButton rely on it
            // when numbering rows.
            WriteToTable(Table, 0, Project.InitialResults.inputs.values);
        }

        private void InitTables(SaConfiguration saConfig)
        {
            InitTable();
            ParamTable.Columns.Add("Parameter", typeof(string));
            ParamTable.Columns.Add("Lower Bound", typeof(double));
            ParamTable.Columns.Add("Value", typeof(double));
            ParamTable.Columns.Add("Upper Bound", typeof(double));

            // Each variable becomes one row; the bound and value order here must match
            // TableRowToVariable.
            saConfig.variables.ToList().ForEach(v => WriteToTable(ParamTable, v.name, new double[] { v.lowerBound, v.value, v.upperBound }));
            paramTable.ItemsSource = ParamTable.DefaultView;
        }

        private void WriteToTable(DataTable table, object id, double[] values)
        {
            // The id is written as a string and the DataTable converts it to the column type, so
            // iteration numbers land in the int column.
            table.Rows.Add(new string[] { id.ToString() }.Concat(values.Cast<object>()).ToArray());
        }

        private async Task OnFinishedIterations(string path)
        {
            // Acts only if the view is still shown, the run was not already finished, and the
            // project path is the one captured at the start.
            if (this.IsVisible && refreshButton.IsEnabled && path.Equals(Project.InpPath))
            {
                refreshButton.IsEnabled = false;
                // Polling stops first, then the final refresh is awaited so the count and last
                // error below include every iteration.
                RefreshToken.Cancel();
                await TaskRefresh();
                var count = Project.ModelIterations.Length;
                var lastErr = Project.ModelIterations.LastOrDefault()?.errorEval.Value;
                // With no iterations lastErr is null and the comparison is false, so run options
                // stay off; otherwise more runs are offered only below MaxIter and above the
                // target error.
                if (count < Project.MaxIter && lastErr > Project.TargetError)
                    EnableRunOptions();
            }
        }

        private void OnFinishedSa(string path)
        {
            if (this.IsVisible && refreshButton.IsEnabled && path.Equals(Project.InpPath))
            {
                RefreshToken.Cancel();
                // Called while refresh is still enabled, so RefreshSaView reloads the finished
                // results.
                RefreshSaView();
                refreshButton.IsEnabled = false; // Manual refresh is not needed anymore
                progressText.Text = "Completed Sensitivity Analysis";
                progress.Value = 100;
                // Iterations need both axes chosen; otherwise run options wait for PlotXy.
                if (-1 != xSelector.SelectedIndex && -1 != ySelector.SelectedIndex)
                    EnableRunOptions();
                inputsTabs.SelectedIndex = 1; // Show sa view
            }
        }

        private void EnableRunOptions()
        {
            runButton.IsEnabled = suggestButton.IsEnabled = true;
            SetRunNextOption();
        }

        private void InitMeasPlot()
        {
            // The initial results form the first series, and the measured points are added with
            // the same 1000-point rule as PlotSa.
            var xCalc = MonitorValues(Project.InitialResults, xSelector.SelectedIndex);
            XyModel.InitPlot(xCalc, MonitorValues(Project.InitialResults, ySelector.SelectedIndex),
                                    MonitorTitle(xSelector.SelectedIndex), MonitorTitle(ySelector.SelectedIndex), 0, "Initial");
            if (1000 < measuredXy.Length)
            {
                var calcMeased = SensitivityAnalysisBusinessLogic.CalculateTargetValues(measuredXy, xCalc).Select(i => Tuple.Create(xCalc[i.Item1], i.Item2));
                XyModel.InsertMeasuredXySeries(calcMeased);
            }
            else
            {
                XyModel.InsertMeasuredXySeries(measuredXy);
            }
        }

        private void ClickSuggestButton(object sender, RoutedEventArgs e)
        {
            suggestButton.IsEnabled = xSelector.IsEnabled = ySelector.IsEnabled = false;
            // Row 0 holds the initial inputs, so the row count is the next iteration number.
            var idx = Table.Rows.Count;
            var suggestion = SensitivityAnalysisBusinessLogic.SuggestNextInputs(ProjectModel.Configuration(Project), SaConfig());
            WriteToTable(Table, idx, suggestion.values);
            // Invalidate other rows to prevent user from changing gap or given values
            while (0 <= --idx)
                if (table.ItemContainerGenerator.ContainerFromIndex(idx) is DataGridRow row) row.IsEnabled = false;
            // The grid becomes editable so the user can change the suggested values, which
            // RunNextIterations reads back through LastTableRowToInputs.
            table.IsReadOnly = false;
        }

        private async void RunPeriodicUpdate(Action refreshFunc)
        {
            // Reads the RefreshToken field on each pass, so the loop ends once the source the
            // field then holds is cancelled; the check box only skips refreshes and does not end
            // the loop.
            while (!RefreshToken.Token.IsCancellationRequested)
            {
                await Task.Delay(5000);
                if (refreshCheckBox.IsChecked.Value) refreshFunc();
            }
        }
    }
}
