/*
 * Collects per-session usage statistics (feature hits and active time, exceptions, logs) in _Stats
 * under m_Lock, saves them through the storage factory and sends snapshots through the messaging
 * subsystem. Exception and end-session calls save and send on the caller's thread. Other calls
 * move the send deadline and signal the background Monitor thread, which wakes at the nearer
 * auto-save or auto-send deadline or on a signal. Feature, exception and log calls do nothing
 * while no session is open, so StartSession must come first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DALRORO.Analytics.Monitor.Messaging;
using DALRORO.Analytics.Monitor.Model;
using DALRORO.Analytics.Monitor.Storage;

namespace DALRORO.Analytics.Monitor
{
    internal partial class StatisticsMonitor : IStatisticsMonitor, IMessageReceptionHandler
    {
        /// <summary>
        /// Guards _Stats, both deadlines and the AccessInfo send time; the VersionAvailable
        /// accessors lock on this instead.
        /// </summary>
        private readonly object m_Lock = new object();
        /// <summary>
        /// Signaled by SendStatisticsAsync so that UpdateProc wakes early and recomputes its wait.
        /// </summary>
        private readonly EventWaitHandle _ResetEvent;
        private readonly Thread _Thread;
        private readonly IMessageFactory _MessageFactory;
        private readonly IMessagingSubSystem _MessagingSubSystem;
        private readonly IStorageFactory _StorageFactory;
        private readonly AccessInfo _AccessInfo;
        private readonly string _InstallationId;
        private readonly ILogAnalyticsMonitor _Log;
        private readonly TimeSpan _AutoSaveInterval;
        private readonly InternalSettings _InternalSettings;
        /// <summary>
        /// Counts send attempts since the last reset; SendStatistics compares it with
        /// MaxMessageAttempts to pick the retry delay or the normal delay.
        /// </summary>
        private int _NextRetrySendCount;
        private Statistics _Stats;
        /// <summary>
        /// Deadlines are on the Timing.Uptime clock; TimeSpan.MaxValue means unscheduled and is
        /// left out of UpdateProc's wait.
        /// </summary>
        private TimeSpan _NextAutoSaveTime = TimeSpan.MaxValue;
        private TimeSpan _NextAutoSendTime = TimeSpan.MaxValue;

        internal StatisticsMonitor(IMessageFactory messageFactory, IMessagingSubSystem messagingSubSystem, IStorageFactory storageFactory, AccessInfo accessInfo, string installationId, ILogAnalyticsMonitor log, TimeSpan autoSaveInterval, InternalSettings internalSettings)
        {
            _MessageFactory = Guard.IsNotNull(messageFactory, "messageFactory");
            _MessagingSubSystem = Guard.IsNotNull(messagingSubSystem, "messagingSubSystem");
            _StorageFactory = Guard.IsNotNull(storageFactory, "storageFactory");
            _AccessInfo = Guard.IsNotNull(accessInfo, "accessInfo");
            _InstallationId = installationId;
            _Log = Guard.IsNotNull(log, "log");
            _InternalSettings = Guard.IsNotNull(internalSettings, "internalSettings");
            _ResetEvent = Timing.GetWaitHandle();
            _Stats = new Statistics();
            _AutoSaveInterval = autoSaveInterval;
            // A background thread does not keep the process alive. _Thread is set before Start, so
            // UpdateProc's loop check passes from its first pass.
            _Thread = new Thread(UpdateProc) { Name = "Monitor", IsBackground = true };
            _Thread.Start();
        }

        internal Statistics GetStatisticsCopy()
        {
            lock (m_Lock)
            {
                return _Stats.Copy();
            }
        }

        #region IStatisticsMonitor implementation
        public void StartSession()
        {
            lock (m_Lock)
            {
                // Replaces _Stats with the stored statistics, or with a fresh set, before the new
                // session opens; the lock is re-entrant, so LoadFromStorage's own lock does not
                // block.
                LoadFromStorage();
                List<Session> sessions = _Stats.Sessions;
                // Drops the oldest sessions until fewer than MaxSessions remain, so 10 stored with
                // a cap of 10 leaves 9; the Count > 0 test ends the loop for a cap of zero or
                // less.
                while (sessions.Count > 0 && sessions.Count >= _InternalSettings.MaxSessions)
                {
                    sessions.RemoveAt(0);
                }
                _Stats.StartSession(_InstallationId);
                // Asks the Monitor thread to send right away, with the retry counter reset.
                SendStatisticsAsync(TimeSpan.Zero, true);
            }
        }

        public void EndSession(int timeoutMilliSec)
        { 
            // With the counter reset and default settings, the final send schedules a 30-second
            // retry rather than the long interval.
            _NextRetrySendCount = 0;
            // Passing endSession true makes UpdateRuntime bring runtimes current and end the
            // session before the snapshot is taken.
            SendStatistics(true);
            _MessagingSubSystem.WaitForIdle(timeoutMilliSec);
        }

        public void AddFeature(string featureName)
        {
            lock(m_Lock)
            {
                if (_Stats.CurrentSession == null)
                {
                    return;
                }
                // The first hit creates the feature; SessionActiveHit also counts hits made
                // between AddFeatureStart and AddFeatureStop.
                Feature feature = GetFeatureByName(featureName, true);
                feature.SessionHit++;
                if (feature.IsActive)
                {
                    feature.SessionActiveHit++;
                }
            }
        }

        public bool AddFeatureStart(string featureName)
        {
            lock (m_Lock)
            {
                Feature feature;
                if (_Stats.CurrentSession == null)
                {
                    return false;
                }
                feature = GetFeatureByName(featureName, true);
                // Starts do not nest: a second start before a stop returns false and keeps the
                // first start time.
                if (feature.IsActive == true)
                {
                    return false;
                }
                feature.SessionActiveCount++;
                feature.ActiveStartTime = Timing.Uptime;
            }
            return true;
        }

        public bool AddFeatureStop(string featureName)
        {
            lock (m_Lock)
            {
                if (_Stats.CurrentSession == null)
                {
                    return false;
                }
                // Stop does not create a feature; an unknown or inactive feature returns false.
                Feature feature = GetFeatureByName(featureName, false);
                if (feature == null || feature.IsActive == false)
                {
                    return false;
                }
                // Adds the time since the last start or save. Start at 10 s, a save at 18 s adds 8
                // s and moves the start to 18 s, then a stop at 25 s adds 7 s, for 15 s in all.
                feature.SessionActiveTime += Timing.Uptime - feature.ActiveStartTime;
                feature.ActiveStartTime = TimeSpan.MinValue;
            }
            return true;
        }

        public void AddException(Exception exception, string message)
        {
            lock (m_Lock)
            {
                if (_Stats.CurrentSession == null)
                {
                    return;
                }
                List<ExceptionEntry> exceptions = _Stats.CurrentSession.Exceptions;
                // Keeps at most MaxSessionExceptions entries by dropping the oldest before adding,
                // so with 10 stored and a cap of 10 the first goes and the new one makes 10.
                while (exceptions.Count > 0 && exceptions.Count >= _InternalSettings.MaxSessionExceptions)
                {
                    exceptions.RemoveAt(0);
                }
                exceptions.Add(new ExceptionEntry(Timing.Uptime - _Stats.CurrentSession.StartTime, exception, message));
            }
            // Exceptions are saved and sent at once on this thread, outside the lock, with a fresh
            // retry count.
            _NextRetrySendCount = 0;
            SendStatistics(false);
        }

        public void AddExceptionVerbose(string exceptionType, string exceptionMessage, string exceptionStackTrace, string message)
        {
            lock (m_Lock)
            {
                if (_Stats.CurrentSession == null)
                {
                    return;
                }
                List<ExceptionEntry> exceptions = _Stats.CurrentSession.Exceptions;
                while (exceptions.Count > 0 && exceptions.Count >= _InternalSettings.MaxSessionExceptions)
                {
                    exceptions.RemoveAt(0);
                }
                // Fields not given are filled with empty strings, empty lists and null.
                exceptions.Add(new ExceptionEntry(Timing.Uptime - _Stats.CurrentSession.StartTime, message, exceptionType, string.Empty, string.Empty, exceptionMessage, exceptionStackTrace, new List<DataEntry>(), new List<DataEntry>(), null));
            }
            _NextRetrySendCount = 0;
            SendStatistics(false);
        }

        public void AddLog(string message)
        { 
            lock (m_Lock)
            {
                if (_Stats.CurrentSession == null)
                {
                    return;
                }
                List<LogEntry> logs = _Stats.CurrentSession.Logs;
                while (logs.Count > 0 && logs.Count >= _InternalSettings.MaxSessionLogs)
                {
                    logs.RemoveAt(0);
                }
                logs.Add(new LogEntry(Timing.Uptime - _Stats.CurrentSession.StartTime, message));
            }
            // Logs only make a send due now on the Monitor thread instead of sending here.
            SendStatisticsAsync(TimeSpan.Zero, true);
        }
        #endregion

        #region IMessageReceptionHandler implementation
        private event EventHandler<VersionAvailableEventArgs> _VersionAvailable;
        public event EventHandler<VersionAvailableEventArgs> VersionAvailable
        {
            remove { lock (this) { _VersionAvailable -= value; } }
            add { lock (this) { _VersionAvailable += value; } }
        }

        private Version _LastSeenOfficialVersion = new Version(0,0);
        public void OnVersionAvailable(VersionAvailableEventArgs args)
        {
            // Version's == compares values, so back-to-back notices for the same official version
            // raise the event only once; the 0.0 starting value lets the first other version
            // through.
            if (args.OfficialVersion == _LastSeenOfficialVersion)
            {
                return;
            }
            _LastSeenOfficialVersion = args.OfficialVersion;
            EventHandler<VersionAvailableEventArgs> handler = _VersionAvailable;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion

        private Feature GetFeatureByName(string featureName, bool create)
        {
            if (_Stats.CurrentSession.Features.ContainsKey(featureName))
            {
                return _Stats.CurrentSession.Features[featureName];
            }
            if (create)
            {
                return _Stats.CurrentSession.Features[featureName] = new Feature();
            }
            return null;
        }

        private void LoadFromStorage()
        {
            try
            {
                Statistics loadedStats;
                lock (m_Lock)
                {
                    loadedStats = _StorageFactory.LoadStatistics(_AccessInfo);
                    if (loadedStats != null)
                    {
                        // Auto-save is armed only when stored statistics were loaded and the
                        // auto-save interval is non-zero.
                        if (_AutoSaveInterval != TimeSpan.Zero)
                        {
                            _NextAutoSaveTime = Timing.Uptime + _AutoSaveInterval;
                        }
                        _Stats = loadedStats;
                        return;
                    }
                }
            }
            catch(Exception e)
            {
                _Log.LogError("Failed to load the existing statistics, resetting. Error is "+e.Message);
            }
            // Reached when storage has nothing or loading throws: start fresh and clear the access
            // info too.
            _Stats = new Statistics();
            _AccessInfo.Clear();
        }

        private void SaveToStorage(bool endSession)
        {
            try
            {
                lock (m_Lock)
                {
                    // Re-arms auto-save from now, so a save made for a send also postpones the
                    // next auto-save.
                    if (_AutoSaveInterval != TimeSpan.Zero)
                    {
                        _NextAutoSaveTime = Timing.Uptime + _AutoSaveInterval;
                    }
                    UpdateRuntime(endSession);
                    _StorageFactory.SaveStatistics(_Stats, _AccessInfo);
                }
            }
            catch (Exception e)
            {
                _Log.LogError("Failed to Save the current state. Error is "+e.Message);
            }
        }

        private void SendStatisticsAsync(TimeSpan wait, bool resetRetry)
        {
            lock (m_Lock)
            {
                // Uptime + MaxValue would overflow, so MaxValue stays as it is and cancels
                // auto-send; a wait of Zero makes the send due now.
                _NextAutoSendTime = wait != TimeSpan.MaxValue ? Timing.Uptime + wait : TimeSpan.MaxValue;
                if (resetRetry)
                {
                    _NextRetrySendCount = 0;
                }
                _ResetEvent.Set();
            }
        }

        private void SendStatistics(bool endSession)
        {
            SaveToStorage(endSession);
            Statistics stats;
            lock (m_Lock)
            {
                // Schedules the fallback before sending. With defaults and a reset counter,
                // attempts 1 and 2 set a 30 s retry; attempt 3 and later set AutoSendInterval if a
                // session is open, and otherwise no auto-send.
                SendStatisticsAsync(++_NextRetrySendCount < _InternalSettings.MaxMessageAttempts ? _InternalSettings.RetrySendInterval : _Stats.CurrentSession != null ? _InternalSettings.AutoSendInterval : TimeSpan.MaxValue, false);
                stats = _Stats.CreateSnapshot();
            }
            // Asks for the last-send time only when the recorded send falls on a different
            // calendar date than now and the subsystem's ActiveRequestCount is 0.
            bool includeLastSentTime = (_AccessInfo.LastSendTime.Date != Timing.Now.Date && _MessagingSubSystem.ActiveRequestCount == 0);
            _MessagingSubSystem.SendMessage(_MessageFactory.BuildStatisticsMessage(_AccessInfo.Cookie, stats, includeLastSentTime), errorMessage =>
            {
                try
                {
                    // A null errorMessage means success; an empty one counts as failure but adds
                    // no detail to the log.
                    if (errorMessage == null)
                    {
                        lock (m_Lock)
                        {
                            // Only a success applies the snapshot and records the send time, then
                            // saves and schedules the next send one AutoSendInterval away with a
                            // reset counter; a failure keeps the delay set above.
                            _Stats.ApplySnapshot(stats);
                            _AccessInfo.LastSendTime = Timing.Now;
                        }
                        SaveToStorage(false);
                        SendStatisticsAsync(_InternalSettings.AutoSendInterval, true);
                    }
                    _Log.LogMessage("Result of sending statistics message was: " + (errorMessage == null ? "Success" : "Failure") + (!string.IsNullOrEmpty(errorMessage) ? ": " + errorMessage : null));
                }
                catch (Exception e)
                {
                    _Log.LogError("Error while sending statistics. Exception message is "+e.Message);
                }
            });
        }

        private void UpdateProc()
        {
            while (Thread.CurrentThread == _Thread)
            {
                int timeout;
                lock (m_Lock)
                {
                    TimeSpan uptime = Timing.Uptime;
                    TimeSpan nextCallback = TimeSpan.MaxValue;
                    if (_NextAutoSaveTime != TimeSpan.MaxValue)
                    {
                        nextCallback = Min(nextCallback, _NextAutoSaveTime - uptime);
                    }
                    if (_NextAutoSendTime != TimeSpan.MaxValue)
                    {
                        nextCallback = Min(nextCallback, _NextAutoSendTime - uptime);
                    }
                    // Floors the wait at 2 s, so a deadline 500 ms away or already past waits 2000
                    // ms unless the event is signaled.
                    nextCallback = Max(nextCallback, TimeSpan.FromSeconds(2));
                    // With neither deadline set the wait is infinite (-1); a one-day
                    // AutoSendInterval is 86,400,000 ms, which is within int range.
                    timeout = nextCallback != TimeSpan.MaxValue ? (int)nextCallback.TotalMilliseconds : -1;
                }
                Wait(timeout);
                bool autoSave;
                bool autoSend;
                lock (m_Lock)
                {
                    TimeSpan uptime = Timing.Uptime;
                    autoSave = _NextAutoSaveTime <= uptime;
                    autoSend = _NextAutoSendTime <= uptime;
                }
                try
                {
                    // When both are due only the send runs, because SendStatistics saves first.
                    if (autoSave && !autoSend)
                    {
                        SaveToStorage(false);
                    }
                }
                catch (Exception e)
                {
                    _Log.LogError("Error while auto saving. Exception message is " + e.Message);
                }

                try
                {
                    if (autoSend)
                    {
                        SendStatistics(false);
                    }
                }
                catch (Exception e)
                {
                    _Log.LogError("Error while auto sending. Exception message is " + e.Message);
                }
            }
        }

        private bool Wait(int timeout)
        {
            return _ResetEvent.WaitOne(timeout, false);
        }

        private static TimeSpan Min(TimeSpan a, TimeSpan b)
        {
            return a < b ? a : b;
        }

        private static TimeSpan Max(TimeSpan a, TimeSpan b)
        {
            return a > b ? a : b;
        }

        private void UpdateRuntime(bool endSession)
        {
            lock (m_Lock)
            {
                Session session = _Stats.CurrentSession;
                if (session == null)
                {
                    return;
                }
                TimeSpan uptime = Timing.Uptime;
                TimeSpan oldRuntime = session.Runtime;
                // Credits elapsed time incrementally. A start of 100 s, a stored Runtime of 20 s
                // and an uptime of 150 s give a Runtime of 50 s and add 30 s to TotalRuntime, so
                // repeated saves do not double count.
                session.Runtime = uptime - session.StartTime;
                _Stats.TotalRuntime += session.Runtime - oldRuntime;
                foreach(KeyValuePair<string, Feature> element in session.Features)
                {
                    Feature feature = element.Value;
                    if (feature.IsActive)
                    {
                        // Credits active features up to now and restarts their clock, so a later
                        // stop adds only the remaining time.
                        feature.SessionActiveTime += uptime - feature.ActiveStartTime;
                        feature.ActiveStartTime = uptime;
                    }
                }
                if (endSession)
                {
                    _Stats.EndSession();
                }
            }
        }
    }
}
