using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using SystemIdentifier.DTO;
using SystemIdentifier.Utils;

namespace SystemIdentifier.Impl
{
    /// <summary>
    /// The runs of a project: folder "IterationN" beside the model holds the model of iteration N (same
    /// file name) and the monitors.csv its solver run wrote.
    /// </summary>
    public static class Iteration
    {
        public const string Prefix = "Iteration";
        public const string MonitorsFile = "monitors.csv";

        public static string[] SortedIterationPaths(string inpPath) =>
            Directory.GetDirectories(Path.GetDirectoryName(Path.GetFullPath(inpPath)), Prefix + "*")
                .Select(d => (dir: d, ok: int.TryParse(Path.GetFileName(d).Substring(Prefix.Length), out var n), n))
                .Where(d => d.ok).OrderBy(d => d.n).Select(d => d.dir).ToArray();

        public static string ModelIn(string folder, string inpPath) => Path.Combine(folder, Path.GetFileName(inpPath));

        /// <summary>The runs whose solver has written monitors (a running one included; failed runs left out).</summary>
        public static IEnumerable<string> RunsWithMonitors(IEnumerable<string> folders) =>
            folders.Where(f => File.Exists(Path.Combine(f, MonitorsFile)));

        /// <summary>
        /// The results read from the runs in order, up to the first whose monitors cannot be read yet (its
        /// solver is writing them).
        /// </summary>
        public static T[] ReadRuns<T>(IEnumerable<string> folders, Func<string, T> read)
        {
            var results = new List<T>();
            foreach (var folder in folders)
            {
                try { results.Add(read(folder)); }
                catch (Exception e) when (e is IOException || e is IndexOutOfRangeException) { break; }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Writes the model with the given text into the given folder and runs the solver on it; throws when
        /// the run wrote no monitors (solver missing or failed).
        /// </summary>
        public static string Run(string folder, string inpPath, string modelText)
        {
            Directory.CreateDirectory(folder);
            var inp = ModelIn(folder, inpPath);
            File.WriteAllText(inp, modelText);
            using (var process = Atena.RunAtenaInp(inp))
                process.WaitForExit();
            if (!File.Exists(Path.Combine(folder, MonitorsFile)))
                throw new InvalidOperationException($"The solver run of {inp} wrote no {MonitorsFile} (solver: {Atena.SolverPath})");
            return inp;
        }

        /// <summary>Runs the model changed by `edit` as the next iteration.</summary>
        public static string RunNext(string inpPath, Func<string, string> edit)
        {
            var folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(inpPath)), Prefix + (SortedIterationPaths(inpPath).Length + 1));
            return Run(folder, inpPath, edit(File.ReadAllText(inpPath)));
        }
    }

    /// <summary>Comparison of a computed curve with the target data.</summary>
    public static class Evaluation
    {
        /// <summary>y of the polyline at x (first segment spanning x), NaN outside it.</summary>
        public static double Interpolate(IReadOnlyList<double> xs, IReadOnlyList<double> ys, double x)
        {
            for (int i = 1; i < Math.Min(xs.Count, ys.Count); i++)
            {
                double x0 = xs[i - 1], x1 = xs[i];
                if ((x0 <= x && x <= x1) || (x1 <= x && x <= x0))
                    return x0 == x1 ? ys[i] : ys[i - 1] + (ys[i] - ys[i - 1]) * (x - x0) / (x1 - x0);
            }
            return double.NaN;
        }

        /// <summary>
        /// The target value at each computed x sample inside the measured range: (sample index, measured y
        /// interpolated at that x).
        /// </summary>
        public static Tuple<int, double>[] CalculateTargetValues(Tuple<double, double>[] measured, IEnumerable<double> xCalc)
        {
            var sorted = measured.Where(p => !double.IsNaN(p.Item1) && !double.IsNaN(p.Item2)).OrderBy(p => p.Item1).ToArray();
            var mx = sorted.Select(p => p.Item1).ToArray();
            var my = sorted.Select(p => p.Item2).ToArray();
            return xCalc.Select((x, i) => Tuple.Create(i, double.IsNaN(x) ? double.NaN : Interpolate(mx, my, x)))
                .Where(t => !double.IsNaN(t.Item2)).ToArray();
        }

        /// <summary>The error of the computed curve (xs, ys) against the target data.</summary>
        public static double Error(Evaluator evaluator, Tuple<double, double>[] measured, FSharpList<double> xs, FSharpList<double> ys)
        {
            var pairs = CalculateTargetValues(measured, xs).Where(t => t.Item1 < ys.Length && !double.IsNaN(ys[t.Item1])).ToArray();
            switch (evaluator)
            {
                default: // Relative
                    var diff = Math.Sqrt(pairs.Sum(t => Math.Pow(ys[t.Item1] - t.Item2, 2)));
                    return diff / Math.Sqrt(pairs.Sum(t => t.Item2 * t.Item2));
            }
        }

        public static FSharpList<double> Values(Output[] outputs, int idx) => outputs[idx].data[2].values;

        /// <summary>The run's error with the project's first evaluator, on the monitors chosen as x and y.</summary>
        public static double Error(ProjectConfiguration config, Tuple<double, double>[] measured, Output[] outputs, int xIdx, int yIdx) =>
            Error(config.targetError[0].Item1, measured, Values(outputs, xIdx), Values(outputs, yIdx));
    }
}
