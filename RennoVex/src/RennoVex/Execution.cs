/*
 * Runs one analysis at a time as a process-wide singleton. CreateNew disposes any previous
 * instance and installs a new one in the Init state. Start then runs the executor either on the
 * calling thread or on a background worker, setting the state to Running and raising StateChanged.
 * Pause and Resume change the state under executionLocker and pulse it, so code that calls
 * waitIfExecutionIsPaused blocks while the state is Paused. Stop only records the requested
 * method. A separate static lock is held across calls through SetModelLock and ReleaseModelLock,
 * and FinalDispose tears down native application state.
 */
using RennoVex;
using System;
using System.IO;
using System.Threading;

namespace RennoVex
{
    /// <summary>
    /// Class used for starting of analysis and processing as well as communication with the core.
    /// Has the State of the running analysis
    /// Has the generated FE Model covering the execution as a pointer.
    /// </summary>
    public partial class Execution : IDisposable
    {
      
        private ExecutionParameters parameters;
        private Thread workingThread;
        private ExecutionState state;
        private StopExecutionMethod stopMethod;
        /// <summary>
        /// Native model pointer, taken in Start from the command parameters' current step model; it
        /// stays null for input-file runs.
        /// </summary>
        private unsafe CCFEModel* currentFEModel;
        bool modelCreated;
        bool finishedThroughError;
        private static Execution instance;
        private static object executionLocker;
        private static object modelLocker;
        /// <summary>
        /// Static, so it belongs to the shared modelLocker rather than to an instance; it is one
        /// flag, not a count of entries.
        /// </summary>
        private static bool modelLockTaken;
        public event EventHandler<ExecutionStatusArgs> StatusChanged;
        public event EventHandler<ExecutionLocationArgs> LocationChanged;
        public event EventHandler Finished;
        public event EventHandler StateChanged;
        public event Action<string, bool> ErrorOccured;
        public ExecutionState State { get => state; }
        public ExecutionParameters Parameters { get => parameters; }
        public StopExecutionMethod StopMethod { get => stopMethod;}
        public bool FinishedThroughError { get => finishedThroughError;}
        /// <summary>
        /// Every instance starts in Init with no stop method, thread or model, and Init is the only
        /// state in which Start acts.
        /// </summary>
        private unsafe Execution(ExecutionParameters parameters)
        {
            // Private constructor to enforce the Singleton pattern.
            this.state = ExecutionState.Init;
            this.stopMethod = StopExecutionMethod.None;
            this.parameters = parameters;
            this.workingThread = null;
            this.currentFEModel = null;
            this.modelCreated = false;
            this.finishedThroughError = false;

        }
        static Execution() 
        {
            executionLocker = new object();
            modelLocker = new object();
            modelLockTaken = false;
        }

        /// <summary>
        /// The old instance is disposed before the new one becomes Current, so anyone still holding
        /// the old reference has a disposed object.
        /// </summary>
        public static Execution CreateNew(ExecutionParameters parameters)
        {
            if (instance != null)
            {
                instance?.Dispose();
            }
            instance = new Execution(parameters);

            return instance;
        }

        public static Execution Current
        {
            get
            {
                return instance;
            }
        }


        public static object ModelLocker { get => modelLocker; }

        /// <summary>
        /// Does nothing unless the state is Init, so a second Start is ignored. Input-file
        /// parameters always run on a new thread; command parameters run on the calling thread when
        /// newThread is false.
        /// </summary>
        public unsafe void Start(bool newThread)
        {
         
            if (state == ExecutionState.Init)
            {
                ParameterizedThreadStart threadStart = null;
                if (parameters is ExecutionInpParameters)
                {
                    var inpParams = parameters as ExecutionInpParameters;
                    if (!File.Exists(inpParams.InpFile))
                    {
                        throw new Exception("Input file was not specified or doesn't exist.");
                    }
                    // Missing paths are derived from the input path by swapping its extension,
                    // e.g. folder/beam.inp becomes folder/beam plus OutExtension. The parameters
                    // object is changed in place.
                    if (string.IsNullOrEmpty(inpParams.OutFile))
                    {
                        inpParams.OutFile = Path.ChangeExtension(inpParams.InpFile, ExecutionInpParameters.OutExtension);
                    }
                    if (string.IsNullOrEmpty(inpParams.LogFile))
                    {
                        inpParams.LogFile = Path.ChangeExtension(inpParams.InpFile, ExecutionInpParameters.LogExtension);
                    }
                    if (string.IsNullOrEmpty(inpParams.ErrFile))
                    {
                        inpParams.ErrFile = Path.ChangeExtension(inpParams.InpFile, ExecutionInpParameters.ErrExtension);
                    }

                    threadStart = (o) => AtenaUniversalExecutor((ExecutionInpParameters)o);

                }

                if (parameters is ExecutionCommandParameters)
                {
                    var cmdParams = parameters as ExecutionCommandParameters;
                    currentFEModel = cmdParams.CurrentStepFEModel.GetFEModel();                 
             
                    // Synchronous path: the state becomes Running and StateChanged fires before
                    // AtenaExecutor runs on this thread, and Start returns only after it finishes.
                    if (!newThread)
                    {
                        state = ExecutionState.Running;
                        StateChanged?.Invoke(this, EventArgs.Empty);
                        AtenaExecutor(cmdParams);
                        return;
                    }


                    threadStart = (o) => AtenaExecutor((ExecutionCommandParameters)o);
                }

                // A background thread does not keep the process alive at exit. Because the state
                // and StateChanged are set before the thread starts, subscribers see Running
                // before the executor runs.
                workingThread = new Thread(threadStart);
                workingThread.IsBackground = true;
                state = ExecutionState.Running;
                StateChanged?.Invoke(this, EventArgs.Empty);
                this.workingThread.Start(parameters);

            }
        }

        public void Pause()
        {
            if(state == ExecutionState.Running)
            {
                setExecutionStateAndPulse(ExecutionState.Paused);
                this.StateChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public void Resume()
        {
            if (state == ExecutionState.Paused)
            {
                setExecutionStateAndPulse(ExecutionState.Running);
                this.StateChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Records the method only while Running or Paused. It neither pulses a paused worker nor
        /// ends the thread itself.
        /// </summary>
        public void Stop(StopExecutionMethod method)
        {
            if (state != ExecutionState.Init && state != ExecutionState.Finished)
            {
                this.stopMethod = method;
            }
        }
        public void OnErrorOccured(string errorMessage, bool isUrgent)
        {
            ErrorOccured?.Invoke(errorMessage, isUrgent);
        }

        public void AbortRunningThread()
        {
           
        }
         

        /// <summary>
        /// The loop rechecks the state after each wake-up, so a pulse that arrives while the state
        /// is still Paused keeps the thread waiting.
        /// </summary>
        private void waitIfExecutionIsPaused()
        {
            lock (executionLocker)
            {
                while (this.state == ExecutionState.Paused)
                {
                    Monitor.Wait(executionLocker);
                }
            }
        }

        /// <summary>
        /// Changes the state under the waiter's lock. Pulse wakes only one thread waiting in
        /// waitIfExecutionIsPaused.
        /// </summary>
        private void setExecutionStateAndPulse(ExecutionState state)
        {
            lock (executionLocker)
            {
                this.state = state;
                Monitor.Pulse(executionLocker);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposeUnmanagedModels();
            }
        }

        private void disposeUnmanagedModels()
        {
           
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Process-wide native teardown, independent of any instance. It disposes the application,
        /// deletes all apps, then destroys the heap referenced by Module_State.Heap.
        /// </summary>
        public static unsafe void FinalDispose()
        {
            unsafe
            {
                Module_ATENA.ApplicationDispose(true);
                Module_FastApps.DeleteAllApps();
                CInputDataHeap.DestroyProcess((CInputDataHeap*)Module_State.Heap);
            }
        }

        /// <summary>
        /// Leaves modelLocker held after returning. ReleaseModelLock must be called from the same
        /// thread, because Monitor.Exit throws on a thread that does not own the lock.
        /// </summary>
        public static void SetModelLock()
        {
            Monitor.Enter(modelLocker);
            modelLockTaken= true;
        }

        /// <summary>
        /// Exits only when the flag is set, so a release without a prior SetModelLock does nothing.
        /// </summary>
        public static void ReleaseModelLock()
        {
            if (modelLockTaken)
            {
                modelLockTaken= false;
                Monitor.Exit(modelLocker);
            }
        }
    }
}
