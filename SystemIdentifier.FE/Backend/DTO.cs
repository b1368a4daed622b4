using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace SystemIdentifier.DTO
{
    /// <summary>Which identification a project runs: fracture (FRC) law fitting or sensitivity analysis.</summary>
    public enum ProjectType { FRC, SA }

    /// <summary>How the model curve is compared with the target values.</summary>
    public enum Evaluator
    {
        /// <summary>Norm of the differences divided by the norm of the target values.</summary>
        Relative
    }

    /// <summary>The project set-up: the model, its initial monitors, the target data and the run limits.</summary>
    public class ProjectConfiguration
    {
        public ProjectConfiguration(string inpPath, string monitorsPath, string extPath, int maxIterations,
            int consecutiveIterations, Tuple<Evaluator, double>[] targetError, ProjectType projectType)
        {
            this.inpPath = inpPath; this.monitorsPath = monitorsPath; this.extPath = extPath;
            this.maxIterations = maxIterations; this.consecutiveIterations = consecutiveIterations;
            this.targetError = targetError; this.projectType = projectType;
        }
        public string inpPath { get; }
        public string monitorsPath { get; }
        public string extPath { get; }
        public int maxIterations { get; }
        public int consecutiveIterations { get; }
        /// <summary>Evaluators with the error each must reach; the first one rates the runs.</summary>
        public Tuple<Evaluator, double>[] targetError { get; }
        public ProjectType projectType { get; }
    }

    /// <summary>FRC settings: characteristic size L_ch and the monitors (output indices) for displacement, load and crack.</summary>
    public class FrcConfiguration
    {
        public FrcConfiguration(double charSize, int dispIdx, int loadIdx, int crackIdx)
        {
            this.charSize = charSize; this.dispIdx = dispIdx; this.loadIdx = loadIdx; this.crackIdx = crackIdx;
        }
        public double charSize { get; }
        public int dispIdx { get; }
        public int loadIdx { get; }
        public int crackIdx { get; }
    }

    /// <summary>A varied input of the sensitivity analysis with its range.</summary>
    public class Variable
    {
        public Variable(string name, double lowerBound, double value, double upperBound)
        {
            this.name = name; this.lowerBound = lowerBound; this.value = value; this.upperBound = upperBound;
        }
        public string name { get; }
        public double lowerBound { get; }
        public double value { get; }
        public double upperBound { get; }
    }

    /// <summary>SA settings: the monitors plotted as x and y, the samples per input and the varied inputs.</summary>
    public class SaConfiguration
    {
        public SaConfiguration(int xIdx, int yIdx, int samplesPerInput, Variable[] variables)
        {
            this.xIdx = xIdx; this.yIdx = yIdx; this.samplesPerInput = samplesPerInput; this.variables = variables;
        }
        public int xIdx { get; }
        public int yIdx { get; }
        public int samplesPerInput { get; }
        public Variable[] variables { get; }
    }

    /// <summary>A multilinear function of the model (.inp FUNCTION id): crack strain x against relative stress y.</summary>
    public class MultilinearFunction
    {
        public MultilinearFunction(int id, double[] x, double[] y)
        {
            this.id = id; this.x = x; this.y = y;
        }
        public int id { get; }
        public double[] x { get; }
        public double[] y { get; }
    }

    /// <summary>The inputs of one run: the FRC law, or the named parameters of an SA model.</summary>
    public class Inputs
    {
        private Inputs(MultilinearFunction mlf, Tuple<string, double>[] parameters)
        {
            this.mlf = mlf; this.parameters = parameters;
        }
        public static Inputs NewMlf(MultilinearFunction mlf) => new Inputs(mlf, new Tuple<string, double>[0]);
        public static Inputs NewParameters(Tuple<string, double>[] parameters) => new Inputs(null, parameters);

        public MultilinearFunction mlf { get; }
        public Tuple<string, double>[] parameters { get; }
        public string[] names => parameters.Select(p => p.Item1).ToArray();
        public double[] values => parameters.Select(p => p.Item2).ToArray();
    }

    /// <summary>One column of a monitor in monitors.csv.</summary>
    public class Series
    {
        public Series(string name, FSharpList<double> values) { this.name = name; this.values = values; }
        public string name { get; }
        public FSharpList<double> values { get; }
    }

    /// <summary>One monitor of monitors.csv: its title and its columns (step, load factor, value).</summary>
    public class Output
    {
        public Output(string title, Series[] data) { this.title = title; this.data = data; }
        public string title { get; }
        public Series[] data { get; }
    }

    /// <summary>The results of one run: its .inp, its inputs, its monitors and its error against the target values.</summary>
    public class ModelResults
    {
        public ModelResults(string path, Inputs inputs, Output[] outputs, FSharpOption<double> errorEval)
        {
            this.path = path; this.inputs = inputs; this.outputs = outputs; this.errorEval = errorEval;
        }
        public string path { get; }
        public Inputs inputs { get; }
        public Output[] outputs { get; }
        /// <summary>None when the run was not rated (the initial model before monitors are chosen).</summary>
        public FSharpOption<double> errorEval { get; }
    }
}
