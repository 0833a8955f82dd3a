/*
 * Shared helpers for the analytics tests. They provide free loopback ports, a new product name per
 * call and a polling wait for work done on other threads. CreateMonitor builds a StatisticsMonitor
 * wired to real messaging and storage. RecordingLog collects every log and error line so that
 * tests can count the lines containing a given text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DALRORO.Analytics.Monitor;
using DALRORO.Analytics.Monitor.Messaging;
using DALRORO.Analytics.Monitor.Model;
using DALRORO.Analytics.Monitor.Storage;

namespace DeveloperTools.Tests.Analytics
{
    internal static class AnalyticsTestUtil
    {
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each call returns a product name
        /// no other call returns.
        /// </summary>
        internal static string NewProduct()
        {
            return "test-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Checks the condition before the first sleep, so a condition that already holds returns
        /// true at once. Otherwise it polls every 20 ms and gives false once more than
        /// timeoutMilliSec has passed; the default is 5000.
        /// </summary>
        internal static bool WaitUntil(Func<bool> condition, int timeoutMilliSec = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMilliSec)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// A StatisticsMonitor joined as AnalyticsMonitor joins it, with the caller's knobs.
        /// </summary>
        internal static StatisticsMonitor CreateMonitor(string product, Uri serverUri, AccessInfo accessInfo, RecordingLog log, InternalSettings internalSettings = null)
        {
            AnalyticsMonitorSettings settings = new AnalyticsMonitorSettings(product) { ServerUri = serverUri, Version = new Version(1, 0), LoggingInterface = log };
            MessagingSubSystem messaging = new MessagingSubSystem(settings, accessInfo, log);
            StatisticsMonitor monitor = new StatisticsMonitor(new MessageFactory(settings, accessInfo), messaging, new StorageFactory(new IsolatedStorageAdaptor(), product, int.MaxValue, log),
                accessInfo, "installation", log, TimeSpan.Zero, internalSettings ?? new InternalSettings());
            // Messaging is created before the monitor, so the monitor can only be attached as its
            // ReceptionHandler after both exist.
            messaging.ReceptionHandler = monitor;
            return monitor;
        }
    }

    /// <summary>
    /// Calls through ILogAnalyticsMonitor and through IMonitorEventListener land in the same two
    /// lists. Each list is locked because the monitor may log from its own threads while a test
    /// reads the counts.
    /// </summary>
    internal class RecordingLog : ILogAnalyticsMonitor, IMonitorEventListener
    {
        private readonly List<string> _Messages = new List<string>();
        private readonly List<string> _Errors = new List<string>();

        public void LogMessage(string message) { lock (_Messages) { _Messages.Add(message); } }
        public void LogError(string errorMessage) { lock (_Errors) { _Errors.Add(errorMessage); } }
        public void NewLogMessage(string newLog) { LogMessage(newLog); }
        public void NewErrorMessage(string newError) { LogError(newError); }

        /// <summary>
        /// Uses string.Contains, so one part can match several lines; for example, "Failure" counts
        /// every failure message of any kind.
        /// </summary>
        internal int CountMessages(string part)
        {
            lock (_Messages) { return _Messages.Count(m => m.Contains(part)); }
        }

        internal int CountErrors(string part)
        {
            lock (_Errors) { return _Errors.Count(m => m.Contains(part)); }
        }
    }
}
