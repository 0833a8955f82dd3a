using System;
using System.Diagnostics;
using System.Threading;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Uptime is a monotonic clock from the first use in this process; Now is the local wall clock.
    /// </summary>
    internal static class Timing
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        internal static TimeSpan Uptime
        {
            get { return s_Clock.Elapsed; }
        }

        internal static DateTime Now
        {
            get { return DateTime.Now; }
        }

        internal static EventWaitHandle GetWaitHandle()
        {
            return new AutoResetEvent(false);
        }
    }
}
