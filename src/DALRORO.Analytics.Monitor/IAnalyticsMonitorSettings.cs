/*
 * Lists what the monitor reads from its settings: product identity, version and test mode for
 * messages, server address, SSL and proxy for requests, and the network, storage and
 * synchronization limits. Only ProductId is read-only.
 */
using System;
using System.Net;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// What the monitor is built from; made by AnalyticsMonitorFactory.CreateSettings.
    /// </summary>
    internal interface IAnalyticsMonitorSettings
    {
        string ProductId { get; }
        Version Version { get; set; }
        Uri ServerUri { get; set; }
        ILogAnalyticsMonitor LoggingInterface { get; set; }
        bool TestMode { get; set; }
        int DailyNetworkUtilizationInKB { get; set; }
        int MaxStorageSizeInKB { get; set; }
        bool SynchronizeAutomatically { get; set; }
        bool UseSSL { get; set; }
        IWebProxy Proxy { get; set; }
    }
}
