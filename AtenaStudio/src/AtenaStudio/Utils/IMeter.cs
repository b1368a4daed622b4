using System;

namespace AtenaStudio.Utils
{
    /// <summary>
    /// Interface that allows to measure execution time, and print it to
    /// <c>Debug.WriteLine()</c>.
    /// </summary>
    public interface IMeter: IDisposable
    {
        /// <summary>
        /// Stops, and starts the meter (Split and Start).
        /// </summary>
        void PrintValue();
        /// <summary>
        /// Stops the meter, if necessary.
        /// </summary>
        void Split();
        /// <summary>
        /// Starts the meter, if necessary.
        /// </summary>
        void Lap();
    }
}
