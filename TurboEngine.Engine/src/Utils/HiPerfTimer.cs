using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace TurboEngine.Engine.Utils
{
    /// <summary>
    /// Class for stop time intervals with high performance.
    /// Works with the high-resolution counter of System.Diagnostics.Stopwatch
    /// </summary>
    class HiPerfTimer
    {
        private static bool QueryPerformanceCounter(out long lpPerformanceCount) { lpPerformanceCount = System.Diagnostics.Stopwatch.GetTimestamp(); return true; }

        private static bool QueryPerformanceFrequency(out long lpFrequency) { lpFrequency = System.Diagnostics.Stopwatch.Frequency; return System.Diagnostics.Stopwatch.IsHighResolution; }

        private long startTime;
        private long stopTime;
        private long freq;

        /// <summary>
        /// Create Timer and checks support for hi performance timing.
        /// </summary>
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            if (QueryPerformanceFrequency(out freq) == false)
            {
                // Thrown when the system reports no performance counter.
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Start timing.
        /// </summary>
        public void Start()
        {
            // Gives up the rest of the time slice before reading the counter, so the interval is
            // less likely to start just before a thread switch.
            Thread.Sleep(0);
            QueryPerformanceCounter(out startTime);
        }

        /// <summary>
        /// In timing stop
        /// </summary>
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        /// <summary>
        /// Get last time interval time
        /// </summary>
        public double Duration
        {
            get
            {
                // Tick difference divided by ticks per second gives seconds. With freq 3,000,000
                // and a 1,500,000-tick difference this is 0.5. It is only meaningful after Start
                // and then Stop.
                return (double)(stopTime - startTime) / freq;
            }
        }

    }
}
