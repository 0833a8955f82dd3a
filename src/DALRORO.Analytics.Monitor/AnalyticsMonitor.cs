/*
 * Keeps one statistics session open between Start and Stop and forwards each tracking call into
 * it. The constructor makes the message factory, the messaging subsystem and the storage factory.
 * Start builds the statistics monitor once, makes it the reception handler of the messaging
 * subsystem, and reuses it after any later Stop. One lock guards the started flag, the timestamps,
 * the monitor reference and the installation id, while calls into the monitor run outside it.
 * Tracking calls made after Stop are logged and dropped, as before Start.
 */
using System;
using System.Collections.Generic;
using DALRORO.Analytics.Monitor.Messaging;
using DALRORO.Analytics.Monitor.Model;
using DALRORO.Analytics.Monitor.Storage;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// The hub: joins storage, messaging and the StatisticsMonitor, which it builds on the first
    /// Start (so it gets the installation id set before). Tracking before Start is ignored; names
    /// and texts are cut to the InternalSettings sizes.
    /// </summary>
    internal class AnalyticsMonitor
    {
        private const int StopTimeoutMilliSec = 5000;
        private static readonly TimeSpan s_AutoSaveInterval = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Guards _IsStarted, the start and stop times, _StatisticsMonitor and _InstallationId;
        /// calls into the statistics monitor are made after releasing it.
        /// </summary>
        private readonly object m_Lock = new object();
        private readonly ILogAnalyticsMonitor _Log;
        private readonly InternalSettings _InternalSettings = new InternalSettings();
        /// <summary>
        /// One AccessInfo instance is handed to the message factory, the messaging subsystem and
        /// the statistics monitor, so the cookie and other server replies recorded by one are seen
        /// by the others.
        /// </summary>
        private readonly AccessInfo _AccessInfo = new AccessInfo();
        private readonly MessageFactory _MessageFactory;
        private readonly MessagingSubSystem _MessagingSubSystem;
        private readonly IStorageFactory _StorageFactory;
        /// <summary>
        /// Read only when the statistics monitor is first built; later changes still reach messages
        /// through the message factory, but not that monitor.
        /// </summary>
        private string _InstallationId;
        private StatisticsMonitor _StatisticsMonitor;
        private bool _IsStarted;
        /// <summary>
        /// Both are on the Timing.Uptime clock; before the first Start both are zero, so Status
        /// reports a zero RunTime.
        /// </summary>
        private TimeSpan _StartTime;
        private TimeSpan _StopTime;

        internal AnalyticsMonitor(IAnalyticsMonitorSettings settings)
        {
            Guard.IsNotNull(settings, "settings");
            _Log = Guard.IsNotNull(settings.LoggingInterface, "settings.LoggingInterface");
            _MessageFactory = new MessageFactory(settings, _AccessInfo);
            _MessagingSubSystem = new MessagingSubSystem(settings, _AccessInfo, _Log);
            // Storage is the per-user default store, given the product id and capped at
            // MaxStorageSizeInKB.
            _StorageFactory = new StorageFactory(AnalyticsMonitorSettings.GetDefaultStorage(), settings.ProductId, settings.MaxStorageSizeInKB, _Log);
        }

        internal AnalyticsMonitorStatus Status
        {
            get
            {
                lock (m_Lock)
                {
                    // While running, RunTime grows with Uptime; after Stop it freezes at the
                    // stopped span, e.g. start at 10 s and stop at 70 s gives 60 s until the next
                    // Start moves _StartTime.
                    return new AnalyticsMonitorStatus
                    {
                        IsStarted = _IsStarted,
                        RunTime = (_IsStarted ? Timing.Uptime : _StopTime) - _StartTime,
                        CookieId = _AccessInfo.Cookie,
                        Connectivity = _MessagingSubSystem.IsConnected ? ConnectivityStatus.Connected : ConnectivityStatus.Disconnected
                    };
                }
            }
        }

        internal void Start()
        {
            lock (m_Lock)
            {
                if (_IsStarted)
                {
                    return;
                }
                // Built only once: a Start after Stop reuses the same monitor, so the
                // VersionAvailable handler is attached a single time and the installation id
                // passed here is the one set before the first Start.
                if (_StatisticsMonitor == null)
                {
                    _StatisticsMonitor = new StatisticsMonitor(_MessageFactory, _MessagingSubSystem, _StorageFactory, _AccessInfo, _InstallationId, _Log, s_AutoSaveInterval, _InternalSettings);
                    _MessagingSubSystem.ReceptionHandler = _StatisticsMonitor;
                    _StatisticsMonitor.VersionAvailable += (sender, args) => _Log.LogMessage(string.Format("New version available: {0} at {1} (current version {2} deprecated: {3})",
                        args.OfficialVersion, args.DownloadUri, args.CurrentVersion, args.CurrentVersionDeprecated));
                }
                _IsStarted = true;
                _StartTime = Timing.Uptime;
                // StartSession runs under the lock, so a concurrent tracking call waits until the
                // new session exists.
                _StatisticsMonitor.StartSession();
            }
        }

        /// <summary>
        /// Ends the session and waits for its last message to be sent, up to StopTimeoutMilliSec.
        /// </summary>
        internal void Stop()
        {
            IStatisticsMonitor monitor;
            lock (m_Lock)
            {
                if (!_IsStarted)
                {
                    return;
                }
                // The flag is cleared under the lock, but EndSession, which may wait up to
                // StopTimeoutMilliSec, runs after the lock is released so Status and tracking
                // calls are not held up meanwhile.
                _IsStarted = false;
                _StopTime = Timing.Uptime;
                monitor = _StatisticsMonitor;
            }
            monitor.EndSession(StopTimeoutMilliSec);
        }

        internal void TrackFeature(string featureName)
        {
            // Each feature name is cut to MaxFeatureIdSize before reaching the monitor; the start,
            // stop, value and cancel calls below apply the same cut.
            Call(m => m.AddFeature(Cut(featureName, _InternalSettings.MaxFeatureIdSize)));
        }

        internal void TrackFeatureStart(string featureName)
        {
            Call(m => m.AddFeatureStart(Cut(featureName, _InternalSettings.MaxFeatureIdSize)));
        }

        internal void TrackFeatureStop(string featureName)
        {
            Call(m => m.AddFeatureStop(Cut(featureName, _InternalSettings.MaxFeatureIdSize)));
        }

        internal void TrackFeatureValue(string featureName, long value)
        {
            Call(m => m.AddFeatureValue(Cut(featureName, _InternalSettings.MaxFeatureIdSize), value));
        }

        internal void TrackFeatureCancel(string featureName)
        {
            Call(m => m.AddFeatureCancel(Cut(featureName, _InternalSettings.MaxFeatureIdSize)));
        }

        internal void TrackExceptionRawMessage(string type, string reason, string stacktrace, string contextMessage)
        {
            // Only the stack trace and context message are cut; type and reason go through at full
            // length.
            Call(m => m.AddExceptionVerbose(type, reason, Cut(stacktrace, _InternalSettings.MaxExceptionStackTrace), Cut(contextMessage, _InternalSettings.MaxExceptionExtraInfo)));
        }

        internal void ForceSync()
        {
            Call(m =>
            {
                // ForceNext is set first so the message this sync sends passes Admit even when
                // automatic synchronization is off; Admit clears it again on its next check.
                _MessagingSubSystem.ForceNext = true;
                m.ForceSync();
            });
        }

        internal void SetInstallationInfo(string installationId)
        {
            // A null properties dictionary becomes an empty one in the message factory.
            SetInstallationInfo(installationId, null);
        }

        /// <summary>
        /// Sent with every following message; sessions take the id set before the first Start.
        /// </summary>
        internal void SetInstallationInfo(string installationId, Dictionary<string, string> properties)
        {
            lock (m_Lock)
            {
                _InstallationId = installationId;
                _MessageFactory.SetInstallationInfo(installationId, properties);
            }
        }

        private void Call(Action<IStatisticsMonitor> action)
        {
            IStatisticsMonitor monitor;
            lock (m_Lock)
            {
                // The action runs outside the lock, so slow monitor calls do not block Status,
                // Start or Stop.
                monitor = _IsStarted ? _StatisticsMonitor : null;
            }
            if (monitor == null)
            {
                _Log.LogMessage("Monitor not started");
                return;
            }
            action(monitor);
        }

        private static string Cut(string text, int maxLength)
        {
            // Null passes through; e.g. "abcdef" with maxLength 4 becomes "abcd", and text of
            // length 4 or less is returned as is.
            return text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }
}
