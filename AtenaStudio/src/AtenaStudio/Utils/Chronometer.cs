/*
 * Measures elapsed time with a Stopwatch that starts on construction, and writes the milliseconds
 * to the console on each Split, Lap and Dispose.
 */
using System;
using System.Diagnostics;
namespace AtenaStudio.Utils
{
    public class Chronometer : IMeter, IDisposable
    {
        private Stopwatch stopwatch;
        public Chronometer()
        {
            this.stopwatch = new Stopwatch();
            this.stopwatch.Start();
        }
        public void PrintValue()
        {
            Console.WriteLine(this.stopwatch.ElapsedMilliseconds);
        }
        /// <summary>
        /// Split keeps the running total, so successive values grow, while Lap resets after
        /// printing, so each value covers only the time since the previous lap.
        /// </summary>
        public void Split()
        {
            this.stopwatch.Stop();
            this.PrintValue();
            this.stopwatch.Start();
        }
        public void Lap()
        {
            this.stopwatch.Stop();
            this.PrintValue();
            this.stopwatch.Reset();
            this.stopwatch.Start();
        }
        public void Dispose()
        {
            this.stopwatch.Stop();
            this.PrintValue();
            this.stopwatch = null;
        }
    }
}
