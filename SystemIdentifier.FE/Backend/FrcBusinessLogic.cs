using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Core;
using SystemIdentifier.DTO;
using SystemIdentifier.Utils;

namespace SystemIdentifier.Impl
{
    /// <summary>
    /// FRC identification: the model's tension law (crack strain against σt/ft) is changed iteration by
    /// iteration until the model's load-displacement curve matches the measured one.
    /// </summary>
    public static class FrcBusinessLogic
    {
        /// <summary>The initial model's results and law, the saved (or a new) FRC set-up and the measured curve.</summary>
        public static Tuple<ModelResults, FrcConfiguration, Tuple<double, double>[]> InitState(ProjectConfiguration config)
        {
            var initial = new ModelResults(config.inpPath, Inputs.NewMlf(InpFile.ReadFrcFunction(config.inpPath)),
                Monitors.Read(config.monitorsPath), FSharpOption<double>.None);
            var frc = Configuration.Read(config.inpPath)?.frc ?? new FrcConfiguration(InpFile.ReadCharSize(config.inpPath), -1, -1, -1);
            return Tuple.Create(initial, frc, TargetData.Read(config.extPath));
        }

        public static Tuple<int, double>[] CalculateTargetValues(Tuple<double, double>[] measured, IEnumerable<double> disp) =>
            Evaluation.CalculateTargetValues(measured, disp);

        private static ModelResults Results(ProjectConfiguration config, FrcConfiguration frc, Tuple<double, double>[] measured, string folder)
        {
            var inp = Iteration.ModelIn(folder, config.inpPath);
            var outputs = Monitors.Read(Path.Combine(folder, Iteration.MonitorsFile));
            return new ModelResults(inp, Inputs.NewMlf(InpFile.ReadFrcFunction(inp)), outputs,
                FSharpOption<double>.Some(Evaluation.Error(config, measured, outputs, frc.dispIdx, frc.loadIdx)));
        }

        /// <summary>The results of the iterations from index startIdx on (the last one may still be running).</summary>
        public static ModelResults[] GetProjectState(ProjectConfiguration config, FrcConfiguration frc, int startIdx)
        {
            var measured = TargetData.Read(config.extPath);
            return Iteration.ReadRuns(Iteration.RunsWithMonitors(Iteration.SortedIterationPaths(config.inpPath)).Skip(startIdx),
                f => Results(config, frc, measured, f));
        }

        /// <summary>
        /// The next law from a run: each law point beyond zero strain governs the load from the sample where
        /// the crack strain |COD / L_ch| first reaches it (as the views draw it), so its stress is scaled by
        /// measured load / computed load there. Points the crack did not reach, or without target, stay.
        /// </summary>
        public static MultilinearFunction NextMlf(ModelResults res, FrcConfiguration frc, Tuple<double, double>[] measured)
        {
            var disp = Evaluation.Values(res.outputs, frc.dispIdx);
            var load = Evaluation.Values(res.outputs, frc.loadIdx);
            var crack = Evaluation.Values(res.outputs, frc.crackIdx).ToList();
            var targets = CalculateTargetValues(measured, disp).ToDictionary(t => t.Item1, t => t.Item2);
            var mlf = res.inputs.mlf;
            var y = mlf.y.Select((yk, k) =>
            {
                var xk = mlf.x[k];
                int i = crack.FindIndex(c => !double.IsNaN(c) && xk <= Math.Abs(Math.Round(c / frc.charSize, 4)));
                if (xk <= 0 || i < 0 || i >= load.Length || !targets.TryGetValue(i, out var t) || load[i] == 0 || double.IsNaN(load[i]))
                    return yk;
                return yk * Math.Abs(t) / Math.Abs(load[i]);
            }).ToArray();
            return new MultilinearFunction(mlf.id, mlf.x.ToArray(), y);
        }

        /// <summary>The last finished run, or the initial model when no iteration has run.</summary>
        private static ModelResults Latest(ProjectConfiguration config, FrcConfiguration frc)
        {
            var last = GetProjectState(config, frc, 0).LastOrDefault();
            return last ?? InitState(config).Item1;
        }

        public static MultilinearFunction SuggestNextMlf(ProjectConfiguration config, FrcConfiguration frc) =>
            NextMlf(Latest(config, frc), frc, TargetData.Read(config.extPath));

        /// <summary>
        /// Runs up to consecutiveIterations iterations, the first with the given law, each next one with the
        /// law computed from the previous run; stops at maxIterations or when the error reaches the target.
        /// </summary>
        public static void RunNextIterations(ProjectConfiguration config, FrcConfiguration frc, MultilinearFunction mlf)
        {
            Configuration.Save(config, frc, null);
            var measured = TargetData.Read(config.extPath);
            for (int n = 0; n < config.consecutiveIterations && Iteration.SortedIterationPaths(config.inpPath).Length < config.maxIterations; n++)
            {
                var law = mlf;
                var inp = Iteration.RunNext(config.inpPath, text => InpFile.WriteFunction(text, law));
                var res = Results(config, frc, measured, Path.GetDirectoryName(inp));
                if (res.errorEval.Value <= config.targetError[0].Item2)
                    break;
                mlf = NextMlf(res, frc, measured);
            }
        }

        public static void RunFrcIterations(ProjectConfiguration config, FrcConfiguration frc) =>
            RunNextIterations(config, frc, SuggestNextMlf(config, frc));
    }
}
