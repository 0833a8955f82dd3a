using System;
using System.Net;
using DALRORO.Analytics.Monitor.Storage;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Settings with the same defaults as AnalyticsMonitorSettingsCOM: no limits, automatic
    /// synchronization, no server address until one is set.
    /// </summary>
    internal class AnalyticsMonitorSettings : IAnalyticsMonitorSettings
    {
        internal AnalyticsMonitorSettings(string productId)
        {
            ProductId = productId;
            Version = new Version(0, 0, 0, 0);
            DailyNetworkUtilizationInKB = Int32.MaxValue;
            MaxStorageSizeInKB = Int32.MaxValue;
            SynchronizeAutomatically = true;
        }

        public string ProductId { get; private set; }
        public Version Version { get; set; }
        public Uri ServerUri { get; set; }
        public ILogAnalyticsMonitor LoggingInterface { get; set; }
        public bool TestMode { get; set; }
        public int DailyNetworkUtilizationInKB { get; set; }
        public int MaxStorageSizeInKB { get; set; }
        public bool SynchronizeAutomatically { get; set; }
        public bool UseSSL { get; set; }
        /// <summary>
        /// Null sends through the system's default proxy.
        /// </summary>
        public IWebProxy Proxy { get; set; }

        /// <summary>
        /// The per-user isolated store that the statistics and the user's acceptance are kept in.
        /// </summary>
        internal static IStorage GetDefaultStorage()
        {
            return new IsolatedStorageAdaptor();
        }
    }
}
