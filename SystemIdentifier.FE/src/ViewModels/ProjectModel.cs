/*
 * Holds the user's project settings, and both the iterative and the SA results, as bindable
 * properties. Setters raise notifications for derived properties too, such as Title and
 * EnableExport, so bindings stay current. IsReady checks that all three input files exist on disk.
 * Configuration then packs the fields into a ProjectConfiguration for the computation.
 */
using LiveCharts;
using Microsoft.FSharp.Collections;
using SystemIdentifier.DTO;
using System;
using System.IO;

namespace SystemIdentifier.FE.ViewModels
{
    public class ProjectModel : ControlHelpers.PropertyChangeBase
    {
        /// <summary>
        /// The defaults are display text, not paths. IsReady fails on them unless a file with that
        /// exact name exists.
        /// </summary>
        private string inpPath = "Input file not selected";
        public string InpPath
        {
            get => inpPath;
            set
            {
                inpPath = value;
                OnPropertyChanged("InpPath");
                // Title is built from inpPath, so it must be refreshed whenever the path changes.
                OnPropertyChanged("Title");
            }
        }
        private string monitorsPath;
        public string MonitorsPath { get => monitorsPath; set { monitorsPath = value; OnPropertyChanged("MonitorsPath"); } }
        private string externalCsv = "External data not selected";
        public string ExternalCsv { get => externalCsv; set { externalCsv = value; OnPropertyChanged("ExternalCsv"); } }
        private int maxIter = 10;
        public int MaxIter { get => maxIter; set { maxIter = value; OnPropertyChanged("MaxIter"); } }
        private int consecutiveIter = 0;
        public int ConsecutiveIter { get => consecutiveIter; set { consecutiveIter = value; OnPropertyChanged("ConsecutiveIter"); } }
        /// <summary>
        /// These static bounds can be read by bindings. The setters in this class do not check
        /// values against them.
        /// </summary>
        public static int MinIter { get; } = 1;
        private double targetError = 0.06;
        public static double MinError { get; } = 0.5;
        public double TargetError
        {
            get => targetError;
            set
            {
                targetError = value; OnPropertyChanged("TargetError");
            }
        }

        private ProjectType projectType;
        public ProjectType ProjectType
        {
            get => projectType;
            // Title also shows the project type's name, so it is refreshed here as well.
            set { projectType = value; OnPropertyChanged("ProjectType"); OnPropertyChanged("Title"); }
        }

        private ModelResults[] modelIterations = new ModelResults[] { };
        public ModelResults[] ModelIterations
        {
            get => modelIterations;
            set
            {
                modelIterations = value;
                OnPropertyChanged("ModelIterations");
                // EnableExport depends on the array's length, so replacing the array must notify
                // it.
                OnPropertyChanged("EnableExport");
            }
        }
        /// <summary>
        /// Each tuple pairs a string key with the list of model results for that run. It starts
        /// empty rather than null.
        /// </summary>
        private Tuple<string, FSharpList<ModelResults>>[] saResults = new Tuple<string, FSharpList<ModelResults>>[] { };
        public Tuple<string, FSharpList<ModelResults>>[] SaResults
        {
            get => saResults;
            set
            {
                saResults = value;
                OnPropertyChanged("SaResults");
            }
        }
        /// <summary>
        /// This is a plain field, so assigning it raises no change notification.
        /// </summary>
        public ModelResults InitialResults;

        /// <summary>
        /// Enum.GetName returns null when the value is not a defined member, and the type name then
        /// shows as empty.
        /// </summary>
        public string Title => $"APIS {Enum.GetName(ProjectType.GetType(), projectType)} : {inpPath}";

        /// <summary>
        /// File.Exists is queried every time this is read, so the result tracks the disk rather
        /// than being cached.
        /// </summary>
        public bool IsReady => inpPath != null && File.Exists(inpPath) &&
                              monitorsPath != null && File.Exists(monitorsPath) &&
                              externalCsv != null && File.Exists(externalCsv);

        public bool EnableExport => ModelIterations.Length > 0;

        public static ProjectConfiguration Configuration(ProjectModel project)
        {
            // The configuration gets a single evaluator, relative error paired with the current
            // target error.
            var evaluator = new[] { Tuple.Create(Evaluator.Relative, project.targetError) };
            return new ProjectConfiguration(project.inpPath, project.monitorsPath, project.externalCsv,
                project.maxIter, project.consecutiveIter, evaluator, project.projectType);
        }
    }
}
