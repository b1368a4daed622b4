using System;
using System.Collections.Generic;

namespace RennoVex
{
    /// <summary>
    /// The rest of Execution: the runs themselves and the monitors, which live in the native kernel
    /// (stubs/RennoVex.Native). Without it a run cannot start: it ends at once through the error
    /// path (ErrorOccured, FinishedThroughError, Finished), which the programs show.
    /// </summary>
    public partial class Execution
    {
        private const string kernelMissingMessage = "The analysis kernel is not available: the analysis cannot run.";

        private static readonly OutputMonitor timeMonitor = new OutputMonitor("Time");

        private void AtenaExecutor(ExecutionCommandParameters parameters)
        {
            finishWithKernelError();
        }

        private void AtenaUniversalExecutor(ExecutionInpParameters parameters)
        {
            finishWithKernelError();
        }

        private void finishWithKernelError()
        {
            finishedThroughError = true;
            stopMethod = StopExecutionMethod.Normally;
            OnErrorOccured(kernelMissingMessage, true);
            setExecutionStateAndPulse(ExecutionState.Finished);
            StateChanged?.Invoke(this, EventArgs.Empty);
            Finished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>No FE model is held without the kernel, so there is no GUID.</summary>
        public Guid GetGuidOfCurrentFEModel()
        {
            return Guid.Empty;
        }

        public static void SetGlobalFEModelPointerForCallingThread()
        {
        }

        public static void DeleteFEModels()
        {
        }

        /// <summary>Loads the kernel's module libraries: the kernel stand-in is what stands in for them, so
        /// loading succeeds; the runs themselves still end through the error path above.</summary>
        public static bool LoadAtenaDLLs(string moduleName)
        {
            return true;
        }

        /// <summary>The kernel fills the monitors during a run; nothing is added without it.</summary>
        public static void UpdateMonitors(Dictionary<string, OutputMonitor> monitors, OutputMonitor stepMonitor, OutputMonitor iterationMonitor, OutputMonitor timeStepMonitor, OutputMonitor timeIterationMonitor)
        {
        }

        public static void RemoveMonitor(OutputMonitor monitor)
        {
        }

        /// <summary>The time monitor of the run; empty without the kernel.</summary>
        public static OutputMonitorComponent GetTimeMonitor(string name, bool isIterationMonitor, bool returnSeconds)
        {
            return new OutputMonitorComponent(name, returnSeconds ? "s" : string.Empty, timeMonitor);
        }
    }
}
