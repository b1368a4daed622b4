using RennoVex;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Values are stored as UInt16; InterruptedAndSaved is pinned to 5, so 4 is unused and existing
    /// numeric values must not shift.
    /// </summary>
    public enum AnalysisStepState :UInt16
    {
        None,

        /// <summary>
        /// Analysis is interrupted, results are stored to modelCache
        /// </summary>
        Interrupted,

        /// <summary>
        /// Analysis is finished, results of analysis are stored to modelCache.
        /// </summary>
        Analysed,

        /// <summary>
        /// Like Analysed, but output model is stored to *.frs result file
        /// </summary>
        AnalysedAndSaved,

        /// <summary>
        /// Step is being analysed (the free value 4, so no stored value shifts).
        /// </summary>
        Analysing = 4,

        /// <summary>
        /// Analysis was interrupted in current step, but is stored as currentStep.tmp
        /// </summary>
        InterruptedAndSaved = 5
    }

    public class AnalysisStep : INotifyPropertyChanged, IDisposable
    {

        private int number;
        private int? iterations;
        private int subStep;
        private double time;
        private AnalysisStepState state;
        /// <summary>
        /// A file name whose part before the last dot ends in "-e" marks an eigenvalue step.
        /// </summary>
        private string resultFile;

        /// <summary>
        /// Model data of the step (stored in memory)
        /// </summary>
        private FEModelCache modelCache;

        /// <summary>
        /// Forces to stores model cache in memory instead of *frs files.
        /// When model cache is loaded (during active analysis) model results are kept in
        /// memory instead of storing files and reloading them from file later.
        /// </summary>
        private bool keepModelInMemory;

        private bool isActive;


        /// <summary>
        /// Step with no result file; it cannot be saved or loaded until ResultFile is set.
        /// </summary>
        public AnalysisStep(int number)
           : this(number, null)
        { ;}

        public AnalysisStep(int number, string resultFile)
        {
            Number = number;
            ResultFile = resultFile;
            // None differs from AnalysedAndSaved, so this assignment would force KeepModelInMemory
            // true, but State already defaults to None, no change is seen, and the following line
            // leaves it false.
            State = AnalysisStepState.None;
            keepModelInMemory = false;
            subStep = 1;
        }

        public static AnalysisStep CreateCurrent()
        {
            var analysisStepCache = FEModelCache.CreateNewFromCurrentFEModel();

            if (analysisStepCache == null)
                return null;

            // The step number comes from the cache, not from any existing step list.
            return new AnalysisStep(analysisStepCache.GetStepID())
            {
                FEModelCache = analysisStepCache,
                State = AnalysisStepState.Analysed,
                Iterations = analysisStepCache.GetIterationsCount(),
                Time = analysisStepCache.GetTime()
            };
        }

        public int Number
        {
            get => number;
            private set
            {
                if (number != value)
                {
                    number = value;
                    OnPropertyChanged(nameof(Number));
                    // NumberText depends on Number, so both are raised together.
                    OnPropertyChanged("NumberText");
                }
            }
        }

        public string NumberText
        {
            get
            {
                if (IsEigenValueStep)
                    return $"{number}-e";

                return number.ToString();
            }
        }

        public int SubStep
        {
            get => subStep;
            set
            {
                if (subStep != value)
                {
                    subStep = value;
                    OnPropertyChanged(nameof(SubStep));
                }
            }
        }

        public int? Iterations
        {
            get => iterations;
            set
            {
                if (iterations != value)
                {
                    iterations = value;
                    OnPropertyChanged(nameof(Iterations));
                }
            }
        }

        public double Time
        {
            get => time;
            set
            {
                if (time != value)
                {
                    time = value;
                    OnPropertyChanged(nameof(Time));
                }
            }
        }

        public AnalysisStepState State
        {
            get => state;
            set
            {
                if (state != value)
                {
                    state = value;

                    // Any state other than AnalysedAndSaved has no saved copy guaranteed, so the
                    // model is pinned in memory; moving to AnalysedAndSaved does not unpin it.
                    if (state != AnalysisStepState.AnalysedAndSaved)
                        KeepModelInMemory = true;

                    OnPropertyChanged(nameof(State));
                }
            }
        }

        public string ResultFile
        {
            get => resultFile;
            set
            {
                if (resultFile != value)
                {
                    resultFile = value;
                    OnPropertyChanged(nameof(ResultFile));
                    OnPropertyChanged(nameof(HasResultFile));
                }
            }
        }

        /// <summary>
        /// Step is restart if it was creates with resultFile.
        /// </summary>
        public bool HasResultFile { get => !string.IsNullOrEmpty(resultFile); }

        public string TaskName
        {
            get
            {
                if (FEModelCache == null)
                    return null;

                return FEModelCache.GetModelTaskName();
            }
        }

        public bool IsEigenValueStep
        {
            get
            {
                if (string.IsNullOrEmpty(resultFile))
                    return false;

                var index = resultFile.LastIndexOf('.');
                // A result file with no dot gives index -1 and Substring throws.
                return resultFile.Substring(0, index).EndsWith("-e");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    OnPropertyChanged(nameof(IsActive));
                }
            }
        }

        public bool ModelInMemory { get => (modelCache != null); }

        public bool KeepModelInMemory
        {
            get => keepModelInMemory;
            set
            {
                if (keepModelInMemory != value)
                {
                    keepModelInMemory = value;

                    // model in memory must be keeped if step has no ResultFile
                    if (state != AnalysisStepState.AnalysedAndSaved && state != AnalysisStepState.InterruptedAndSaved)
                        keepModelInMemory = true;

                    OnPropertyChanged(nameof(KeepModelInMemory));
                }
            }
        }

        public FEModelCache FEModelCache { get => modelCache; set => modelCache = value; }

        // Methods -------------------------------------------------------------

        public void Activate()
        {
            if (modelCache != null)
            {
                modelCache.SetAsActive(KeepModelInMemory);
            }

            IsActive = true;
        }

        public void Deactivate(bool forceDispose = false)
        {
            // Steps kept in memory stay loaded when deactivated; otherwise the model is freed and
            // reloaded from the result file by LoadModel.
            if (!keepModelInMemory)
            {
                RemoveModel(forceDispose);
            }

            IsActive = false;
        }

        /// <summary>
        /// Load modelCache from result file
        /// </summary>
        public void LoadModel()
        {
            // Loading is skipped when a model is present, so it never replaces or reloads an
            // in-memory model.
            if (modelCache != null)
                return;

            modelCache = FEModelCache.CreateNewFromResultFile(resultFile,
                Analysis.GetCurrentAtenaModelNameString());

            if (modelCache != null)
            {
                Iterations = modelCache.GetIterationsCount();
                Time = modelCache.GetTime();
                var stepNumber = modelCache.GetStepID();
                Number = stepNumber;
                // A file name containing the interrupted-step name followed by a dot is treated as
                // an interrupted, saved step.
                State = resultFile.Contains($"{Analysis.LastInterruptedStepName}.")
                    ? AnalysisStepState.InterruptedAndSaved
                    : AnalysisStepState.AnalysedAndSaved;
            }

            // Raised even when loading returned null, so bindings refresh either way.
            OnPropertyChanged("NumberText");
            OnPropertyChanged(nameof(ModelInMemory));
        }

        /// <summary>
        /// Stores model to file
        /// </summary>
        /// <returns>false if saving modelCache failed</returns>
        public bool SaveModel()
        {
            // Returns false without trying when there is no model or no result file.
            return modelCache != null && HasResultFile && modelCache.SaveFEModelToFile(resultFile);
        }

        /// <summary>
        /// Removes model from memory
        /// </summary>
        /// <param name="forceDisposing">If set it disposes regardless consistency of analysis (can leads to crash or unpredictable behavior), should be false</param>
        public void RemoveModel(bool forceDisposing = false)
        {
            if (modelCache != null)
            {
                // Must be set before Dispose so the cache sees the flag while disposing.
                modelCache.ForceDisposing = forceDisposing;
                modelCache.Dispose();
                modelCache = null;
            }

            OnPropertyChanged(nameof(ModelInMemory));
        }

        public void Dispose()
        {
            // Dispose always forces disposal, unlike Deactivate, which by default does not.
            RemoveModel(true);
        }
    }
}
