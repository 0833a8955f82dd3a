/*
 * Each SendMessage first passes Admit under the lock. Admit either refuses, and the callback runs
 * at once on the caller's thread, or it counts the bytes against today's quota and the send is
 * queued as a pool-thread Exchange. The active-request counter is raised before queueing and
 * lowered after the callback, with a PulseAll that wakes WaitForIdle. Exchange posts the payload,
 * adds the reply size to the day's count, and writes the reply's cookie, alternative address and
 * blocking time into the shared AccessInfo, which later messages consult.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DALRORO.Analytics.Monitor.Model;

namespace DALRORO.Analytics.Monitor.Messaging
{
    /// <summary>
    /// Posts each message to the server (or to the alternative address it named) on a pool thread
    /// and reads the reply into AccessInfo: cookie, blocking time, alternative address, and a
    /// version notice for the reception handler. A message is refused without a request while
    /// the server blocks, when it would pass the daily network limit, or when automatic
    /// synchronization is off and no sync was forced.
    /// </summary>
    internal class MessagingSubSystem : IMessagingSubSystem
    {
        private readonly object m_Lock = new object();
        private readonly IAnalyticsMonitorSettings _Settings;
        private readonly AccessInfo _AccessInfo;
        private readonly ILogAnalyticsMonitor _Log;
        /// <summary>
        /// Counts queued and running requests; changed and read only under m_Lock.
        /// </summary>
        private int _ActiveRequestCount;
        /// <summary>
        /// Bytes sent and received on the day held in _Today; reset when Admit sees the date
        /// change.
        /// </summary>
        private long _BytesToday;
        private DateTime _Today;

        internal MessagingSubSystem(IAnalyticsMonitorSettings settings, AccessInfo accessInfo, ILogAnalyticsMonitor log)
        {
            _Settings = Guard.IsNotNull(settings, "settings");
            _AccessInfo = Guard.IsNotNull(accessInfo, "accessInfo");
            _Log = Guard.IsNotNull(log, "log");
        }

        internal IMessageReceptionHandler ReceptionHandler { get; set; }

        /// <summary>
        /// Lets the next message through while automatic synchronization is off.
        /// </summary>
        internal bool ForceNext { get; set; }

        /// <summary>
        /// Set true after a successful upload and false when an exchange throws; false until the
        /// first success.
        /// </summary>
        internal bool IsConnected { get; private set; }

        public int ActiveRequestCount
        {
            get { lock (m_Lock) { return _ActiveRequestCount; } }
        }

        public void SendMessage(MessagePayload payload, Action<string> completed)
        {
            string refusal = Admit(payload.Data.Length);
            if (refusal != null)
            {
                // A refusal calls completed synchronously with the reason and counts no active
                // request.
                completed(refusal);
                return;
            }
            lock (m_Lock)
            {
                // Raised before queueing so a WaitForIdle that starts now already sees the pending
                // request.
                _ActiveRequestCount++;
            }
            ThreadPool.QueueUserWorkItem(state =>
            {
                string error = null;
                try
                {
                    Exchange(payload);
                }
                catch (Exception e)
                {
                    // Any failure, including a reply that is not valid XML, sets IsConnected to
                    // false and becomes the error text passed to completed.
                    IsConnected = false;
                    error = e.Message;
                }
                try
                {
                    completed(error);
                }
                finally
                {
                    // The counter drops in finally, so a callback that throws still frees the
                    // request; PulseAll wakes every WaitForIdle waiter to recheck.
                    lock (m_Lock)
                    {
                        _ActiveRequestCount--;
                        System.Threading.Monitor.PulseAll(m_Lock);
                    }
                }
            });
        }

        public void WaitForIdle(int timeoutMilliSec)
        {
            Stopwatch waited = Stopwatch.StartNew();
            long remaining;
            lock (m_Lock)
            {
                // Loops because Wait can return on any pulse; each pass recomputes the time left,
                // e.g. a 5000 ms timeout with 1200 ms elapsed waits at most 3800 ms more. A
                // timeout of zero or less returns at once.
                while (_ActiveRequestCount > 0 && (remaining = timeoutMilliSec - waited.ElapsedMilliseconds) > 0)
                {
                    System.Threading.Monitor.Wait(m_Lock, (int)remaining);
                }
            }
        }

        private string Admit(int length)
        {
            lock (m_Lock)
            {
                // Every check consumes ForceNext, whether it refuses or admits, so one forced sync
                // admits at most one message.
                bool forced = ForceNext;
                ForceNext = false;
                if (!_Settings.SynchronizeAutomatically && !forced)
                {
                    return "Automatic synchronization is off";
                }
                if (_AccessInfo.IsBlocking)
                {
                    return "The server blocks sending until later";
                }
                // The count restarts on the first check of a new day, including the very first
                // check, since _Today starts at its default.
                if (_Today != Timing.Now.Date)
                {
                    _Today = Timing.Now.Date;
                    _BytesToday = 0;
                }
                // Multiplying by 1024L keeps the product in long so Int32.MaxValue KB cannot
                // overflow; e.g. a 100 KB limit with 102000 bytes used refuses a 500-byte message
                // (102500 > 102400).
                if (_BytesToday + length > _Settings.DailyNetworkUtilizationInKB * 1024L)
                {
                    return string.Format("Bandwidth quota is reached ({0} KB)", _Settings.DailyNetworkUtilizationInKB);
                }
                _BytesToday += length;
                return null;
            }
        }

        private void Exchange(MessagePayload payload)
        {
            // An alternative address named by the server takes precedence over the configured one.
            Uri uri = _AccessInfo.AlternativeUri ?? _Settings.ServerUri;
            if (uri == null)
            {
                throw new InvalidOperationException("No server address is set");
            }
            // With UseSSL, only an http address is switched to https; other schemes are left as
            // they are.
            if (_Settings.UseSSL && uri.Scheme == Uri.UriSchemeHttp)
            {
                uri = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps }.Uri;
            }
            byte[] replyData;
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                if (_Settings.Proxy != null)
                {
                    client.Proxy = _Settings.Proxy;
                }
                replyData = client.UploadData(uri, "POST", payload.Data);
            }
            lock (m_Lock)
            {
                // Reply bytes are added after admission, so they count against later messages of
                // the same day.
                _BytesToday += replyData.Length;
            }
            IsConnected = true;
            XElement reply = XElement.Parse(Encoding.UTF8.GetString(replyData));
            string cookie = (string)reply.Attribute("cookie");
            string alternativeUri = (string)reply.Attribute("alternativeUri");
            double? blockSeconds = (double?)reply.Attribute("blockSeconds");
            // An empty or missing cookie keeps the current one.
            if (!string.IsNullOrEmpty(cookie))
            {
                _AccessInfo.Cookie = cookie;
            }
            if (alternativeUri != null)
            {
                // An empty alternativeUri attribute clears the alternative address; a missing one
                // leaves it unchanged.
                _AccessInfo.AlternativeUri = alternativeUri.Length == 0 ? null : new Uri(alternativeUri);
            }
            if (blockSeconds != null)
            {
                _AccessInfo.SetBlockingTime(TimeSpan.FromSeconds(blockSeconds.Value));
            }
            XElement version = reply.Element("Version");
            IMessageReceptionHandler handler = ReceptionHandler;
            if (version != null && handler != null)
            {
                // Missing deprecated and releaseDate attributes default to false and
                // DateTime.MinValue; the current version comes from the settings.
                handler.OnVersionAvailable(new VersionAvailableEventArgs(new Version((string)version.Attribute("official")),
                    (string)version.Attribute("downloadUri"), (string)version.Attribute("description"), _Settings.Version,
                    (bool?)version.Attribute("deprecated") ?? false, (DateTime?)version.Attribute("releaseDate") ?? DateTime.MinValue,
                    (string)version.Attribute("info")));
            }
        }
    }
}
