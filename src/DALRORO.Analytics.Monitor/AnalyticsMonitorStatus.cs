using System;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// The monitor's state at the time Status was read.
    /// </summary>
    internal class AnalyticsMonitorStatus
    {
        internal bool IsStarted { get; set; }
        internal TimeSpan RunTime { get; set; }
        internal string CookieId { get; set; }
        internal ConnectivityStatus Connectivity { get; set; }
    }
}
