using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SystemIdentifier.DTO;
using SystemIdentifier.Utils;

namespace SystemIdentifier.Impl
{
    /// <summary>
    /// Sensitivity analysis: each marked input of the model is varied over its range in samples (the others
    /// at their values); the sample runs show how the results follow each input. Iterations then move the
    /// inputs by the step those sensitivities give towards the target curve.
    /// Sample runs live in "SA/&lt;input&gt;/SampleK" beside the model, iterations in "IterationN".
    /// </summary>
    public static class SensitivityAnalysisBusinessLogic
    {
        public const string SaFolder = "SA";

        private static string ModelDir(ProjectConfiguration config) => Path.GetDirectoryName(Path.GetFullPath(config.inpPath));

        private static string InputFolder(ProjectConfiguration config, string name) =>
            Path.Combine(ModelDir(config), SaFolder, string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)));

        public static Tuple<ModelResults, SaConfiguration, Tuple<double, double>[]> InitState(ProjectConfiguration config)
        {
            var parameters = InpFile.ReadParameters(config.inpPath);
            var initial = new ModelResults(config.inpPath, Inputs.NewParameters(parameters), Monitors.Read(config.monitorsPath), FSharpOption<double>.None);
            // A new analysis varies every marked input by 20 % around its value.
            var sa = Configuration.Read(config.inpPath)?.sa ?? new SaConfiguration(-1, -1, 5, parameters.Select(p =>
                new Variable(p.Item1, Math.Min(p.Item2 * 0.8, p.Item2 * 1.2), p.Item2, Math.Max(p.Item2 * 0.8, p.Item2 * 1.2))).ToArray());
            return Tuple.Create(initial, sa, TargetData.Read(config.extPath));
        }

        public static Tuple<int, double>[] CalculateTargetValues(Tuple<double, double>[] measured, IEnumerable<double> xCalc) =>
            Evaluation.CalculateTargetValues(measured, xCalc);

        /// <summary>Value of sample s of n over the variable's range (its value when n is 1).</summary>
        public static double Sample(Variable v, int s, int n) =>
            n == 1 ? v.value : v.lowerBound + (v.upperBound - v.lowerBound) * s / (n - 1);

        /// <summary>
        /// Writes the model of every sample and gives the solver runs to start; the tab label of a run (its
        /// PasswordInClearText, unused without a user name) is "input=value".
        /// </summary>
        public static FSharpList<ProcessStartInfo> GenerateSimulationsForSensitivityAnalysis(ProjectConfiguration config, SaConfiguration sa)
        {
            Configuration.Save(config, null, sa);
            var text = File.ReadAllText(config.inpPath);
            var baseValues = sa.variables.Select(v => Tuple.Create(v.name, v.value)).ToArray();
            var runs = new List<ProcessStartInfo>();
            foreach (var v in sa.variables)
            {
                for (int s = 0; s < sa.samplesPerInput; s++)
                {
                    var value = Sample(v, s, sa.samplesPerInput);
                    var values = baseValues.Select(p => p.Item1 == v.name ? Tuple.Create(p.Item1, value) : p);
                    var folder = Path.Combine(InputFolder(config, v.name), "Sample" + (s + 1));
                    Directory.CreateDirectory(folder);
                    var inp = Iteration.ModelIn(folder, config.inpPath);
                    File.WriteAllText(inp, InpFile.WriteParameters(text, values));
                    var info = Atena.SolverStartInfo(inp);
                    info.PasswordInClearText = $"{v.name}={value.ToString("G3", CultureInfo.InvariantCulture)}";
                    runs.Add(info);
                }
            }
            return ListModule.OfSeq(runs);
        }

        private static FSharpOption<double> Rate(ProjectConfiguration config, SaConfiguration sa, Tuple<double, double>[] measured, Output[] outputs) =>
            sa.xIdx < 0 || sa.yIdx < 0 ? FSharpOption<double>.None : FSharpOption<double>.Some(Evaluation.Error(config, measured, outputs, sa.xIdx, sa.yIdx));

        private static ModelResults Results(ProjectConfiguration config, SaConfiguration sa, Tuple<double, double>[] measured, string folder)
        {
            var inp = Iteration.ModelIn(folder, config.inpPath);
            var outputs = Monitors.Read(Path.Combine(folder, Iteration.MonitorsFile));
            return new ModelResults(inp, Inputs.NewParameters(InpFile.ReadParameters(inp)), outputs, Rate(config, sa, measured, outputs));
        }

        private static IEnumerable<string> SampleFolders(ProjectConfiguration config, string name)
        {
            var dir = InputFolder(config, name);
            return Directory.Exists(dir)
                ? Iteration.RunsWithMonitors(Directory.GetDirectories(dir, "Sample*").OrderBy(d => int.TryParse(Path.GetFileName(d).Substring(6), out var n) ? n : 0))
                : Enumerable.Empty<string>();
        }

        /// <summary>
        /// The sample results of each input of the model (in the model's order), up to the last input with
        /// results: empty before the analysis has results, which the views read as "not run".
        /// </summary>
        public static Tuple<string, FSharpList<ModelResults>>[] GetSaState(ProjectConfiguration config, SaConfiguration sa)
        {
            var measured = TargetData.Read(config.extPath);
            var state = InpFile.ReadParameters(config.inpPath).Select(p => Tuple.Create(p.Item1,
                ListModule.OfSeq(Iteration.ReadRuns(SampleFolders(config, p.Item1), f => Results(config, sa, measured, f))))).ToList();
            while (state.Count > 0 && state[state.Count - 1].Item2.IsEmpty)
                state.RemoveAt(state.Count - 1);
            return state.ToArray();
        }

        /// <summary>The number of sample runs that have written monitors.</summary>
        public static int SaProgressCount(ProjectConfiguration config)
        {
            var dir = Path.Combine(ModelDir(config), SaFolder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Iteration.MonitorsFile, SearchOption.AllDirectories).Length : 0;
        }

        public static ModelResults[] GetProjectState(ProjectConfiguration config, SaConfiguration sa, int startIdx)
        {
            var measured = TargetData.Read(config.extPath);
            return Iteration.ReadRuns(Iteration.RunsWithMonitors(Iteration.SortedIterationPaths(config.inpPath)).Skip(startIdx),
                f => Results(config, sa, measured, f));
        }

        /// <summary>
        /// The next inputs from the latest run: the residual target - computed at the target points is
        /// met by a least-squares step over the inputs' sensitivities (slope of each input's sample
        /// results against its values at those points), clamped to the inputs' bounds.
        /// </summary>
        public static Inputs NextInputs(ModelResults current, SaConfiguration sa, Tuple<string, FSharpList<ModelResults>>[] samples, Tuple<double, double>[] measured)
        {
            var xs0 = Evaluation.Values(current.outputs, sa.xIdx);
            var ys0 = Evaluation.Values(current.outputs, sa.yIdx);
            var points = CalculateTargetValues(measured, xs0).Where(t => !double.IsNaN(ys0[t.Item1]))
                .Select(t => (x: xs0[t.Item1], r: t.Item2 - ys0[t.Item1])).ToArray();
            var vars = sa.variables;
            // Sensitivity of the result at each point to each input: regression slope over its samples.
            var slopes = vars.Select(v =>
            {
                var runs = samples.FirstOrDefault(s => s.Item1 == v.name)?.Item2 ?? FSharpList<ModelResults>.Empty;
                var vals = runs.Select(r => r.inputs.parameters.First(p => p.Item1 == v.name).Item2).ToArray();
                return points.Select(pt =>
                {
                    var ms = runs.Select(r => Evaluation.Interpolate(Evaluation.Values(r.outputs, sa.xIdx).ToList(), Evaluation.Values(r.outputs, sa.yIdx).ToList(), pt.x)).ToArray();
                    var ok = Enumerable.Range(0, ms.Length).Where(k => !double.IsNaN(ms[k])).ToArray();
                    if (ok.Length < 2) return 0.0;
                    double mv = ok.Average(k => vals[k]), mm = ok.Average(k => ms[k]);
                    double sxx = ok.Sum(k => (vals[k] - mv) * (vals[k] - mv));
                    return sxx == 0 ? 0.0 : ok.Sum(k => (vals[k] - mv) * (ms[k] - mm)) / sxx;
                }).ToArray();
            }).ToArray();
            // Normal equations (JᵀJ + μI) Δ = Jᵀr, μ small so that inputs without influence keep their value;
            // with nothing to fit (no samples or no target points) JᵀJ is zero, μ is 1 and every step is 0.
            int n = vars.Length;
            var a = new double[n, n + 1];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                    a[i, j] = Enumerable.Range(0, points.Length).Sum(p => slopes[i][p] * slopes[j][p]);
                a[i, n] = Enumerable.Range(0, points.Length).Sum(p => slopes[i][p] * points[p].r);
            }
            double meanDiagonal = Enumerable.Range(0, n).Sum(i => a[i, i]) / Math.Max(n, 1);
            double mu = meanDiagonal > 0 ? 1e-9 * meanDiagonal : 1.0;
            for (int i = 0; i < n; i++) a[i, i] += mu;
            var step = Solve(a, n);
            var values = current.inputs.parameters.ToDictionary(p => p.Item1, p => p.Item2);
            for (int i = 0; i < n; i++)
            {
                var v = vars[i];
                var start = values.TryGetValue(v.name, out var cur) ? cur : v.value;
                values[v.name] = Math.Min(v.upperBound, Math.Max(v.lowerBound, start + step[i]));
            }
            return Inputs.NewParameters(current.inputs.parameters.Select(p => Tuple.Create(p.Item1, values[p.Item1])).ToArray());
        }

        /// <summary>Gaussian elimination with partial pivoting of the augmented n×(n+1) matrix.</summary>
        private static double[] Solve(double[,] a, int n)
        {
            for (int c = 0; c < n; c++)
            {
                int piv = Enumerable.Range(c, n - c).OrderByDescending(r => Math.Abs(a[r, c])).First();
                for (int k = 0; k <= n; k++) (a[c, k], a[piv, k]) = (a[piv, k], a[c, k]);
                for (int r = c + 1; r < n; r++)
                {
                    var f = a[r, c] / a[c, c];
                    for (int k = c; k <= n; k++) a[r, k] -= f * a[c, k];
                }
            }
            var x = new double[n];
            for (int r = n - 1; r >= 0; r--)
                x[r] = (a[r, n] - Enumerable.Range(r + 1, n - r - 1).Sum(k => a[r, k] * x[k])) / a[r, r];
            return x;
        }

        private static ModelResults Latest(ProjectConfiguration config, SaConfiguration sa) =>
            GetProjectState(config, sa, 0).LastOrDefault() ?? InitState(config).Item1;

        public static Inputs SuggestNextInputs(ProjectConfiguration config, SaConfiguration sa) =>
            NextInputs(Latest(config, sa), sa, GetSaState(config, sa), TargetData.Read(config.extPath));

        /// <summary>
        /// Runs up to consecutiveIterations iterations, the first with the given inputs, each next one with
        /// the inputs suggested from the previous run; stops at maxIterations or when the error reaches the target.
        /// </summary>
        public static void RunNextSaIterations(ProjectConfiguration config, SaConfiguration sa, Inputs inputs)
        {
            Configuration.Save(config, null, sa);
            var measured = TargetData.Read(config.extPath);
            var samples = GetSaState(config, sa);
            for (int n = 0; n < config.consecutiveIterations && Iteration.SortedIterationPaths(config.inpPath).Length < config.maxIterations; n++)
            {
                var next = inputs;
                var inp = Iteration.RunNext(config.inpPath, text => InpFile.WriteParameters(text, next.parameters));
                var res = Results(config, sa, measured, Path.GetDirectoryName(inp));
                if (res.errorEval.Value <= config.targetError[0].Item2)
                    break;
                inputs = NextInputs(res, sa, samples, measured);
            }
        }

        public static void RunSaIterations(ProjectConfiguration config, SaConfiguration sa) =>
            RunNextSaIterations(config, sa, SuggestNextInputs(config, sa));
    }
}
