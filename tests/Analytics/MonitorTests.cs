/*
 * Builds StatisticsMonitor through CreateMonitor with real messaging and storage and checks what
 * it keeps and what it sends. Fields of a server reply are copied into AccessInfo and kept for the
 * next monitor of the same product. A newer version raises VersionAvailable only once. The session
 * and exception caps drop the oldest entries, and retries stop at MaxMessageAttempts.
 * Statistics.ApplySnapshot removes only what a sent snapshot held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DALRORO.Analytics.Monitor;
using DALRORO.Analytics.Monitor.Model;
using DALRORO.Analytics.Server;
using Xunit;
using static DeveloperTools.Tests.Analytics.AnalyticsTestUtil;

namespace DeveloperTools.Tests.Analytics
{
    /// <summary>
    /// The real StatisticsMonitor joined to the real storage and messaging, and the rules it rests on.
    /// </summary>
    public class MonitorTests
    {
        private readonly string _Product = NewProduct();
        private readonly RecordingLog _Log = new RecordingLog();
        /// <summary>
        /// This port was probed free, and no test here listens on it, so every send to this URI
        /// fails.
        /// </summary>
        private readonly Uri _ClosedUri = new Uri("http://127.0.0.1:" + FreePort() + "/");

        [Fact]
        public void Server_reply_lands_in_AccessInfo_and_unsent_statistics_are_kept()
        {
            // The server's reply tells the client it is blocked for BlockingTime and names
            // AlternativeUri as the alternative address. The first send fills AccessInfo from that
            // reply.
            using (AnalyticsServer server = new AnalyticsServer(FreePort()) { BlockingTime = TimeSpan.FromMinutes(5) })
            {
                server.AlternativeUri = _ClosedUri.ToString();
                AccessInfo accessInfo = new AccessInfo();
                StatisticsMonitor monitor = CreateMonitor(_Product, server.Uri, accessInfo, _Log);
                monitor.StartSession();
                Assert.True(WaitUntil(() => _Log.CountMessages("Result of sending statistics message") > 0));
                Assert.NotEmpty(accessInfo.Cookie);
                Assert.Equal(_ClosedUri, accessInfo.AlternativeUri);
                Assert.True(accessInfo.IsBlocking);

                monitor.AddFeature("Kept");
                // While blocked, EndSession does not send: the server still counts one message,
                // and the log shows the block failure.
                monitor.EndSession(1000);
                Assert.Equal(1, server.MessageCount);
                Assert.True(_Log.CountMessages("Failure: The server blocks sending") > 0);

                // A new AccessInfo and monitor for the same product load what was stored. Two
                // sessions come back: the ended one holding "Kept" and the newly started one. The
                // cookie and alternative URI from the earlier reply come back as well.
                AccessInfo reloaded = new AccessInfo();
                StatisticsMonitor next = CreateMonitor(_Product, server.Uri, reloaded, _Log);
                next.StartSession();
                Statistics stats = next.GetStatisticsCopy();
                Assert.Equal(2, stats.Sessions.Count);
                Assert.Equal(1, stats.Sessions[0].Features["Kept"].SessionHit);
                Assert.Equal(accessInfo.Cookie, reloaded.Cookie);
                Assert.Equal(_ClosedUri, reloaded.AlternativeUri);
            }
        }

        [Fact]
        public void A_newer_version_in_a_reply_raises_VersionAvailable_once()
        {
            using (AnalyticsServer server = new AnalyticsServer(FreePort()) { NewVersion = new Version(2, 1), CurrentVersionDeprecated = true })
            {
                List<VersionAvailableEventArgs> notices = new List<VersionAvailableEventArgs>();
                StatisticsMonitor monitor = CreateMonitor(_Product, server.Uri, new AccessInfo(), _Log);
                monitor.VersionAvailable += (sender, args) => notices.Add(args);
                monitor.StartSession();
                Assert.True(WaitUntil(() => notices.Count == 1));
                Assert.Equal(new Version(2, 1), notices[0].OfficialVersion);
                Assert.Equal(new Version(1, 0), notices[0].CurrentVersion);
                Assert.True(notices[0].CurrentVersionDeprecated);

                // EndSession sends a second message whose reply still carries version 2.1, yet no
                // second notice is raised.
                monitor.EndSession(5000);
                Assert.Equal(2, server.MessageCount);
                Assert.Single(notices);
            }
        }

        [Fact]
        public void Sessions_and_exceptions_keep_the_most_recent_within_their_limits()
        {
            // Three sessions are started with MaxSessions set to 2, so the first session is
            // dropped. Three exceptions are added with MaxSessionExceptions set to 2, so only
            // "failure 2" and "failure 3" remain.
            InternalSettings limits = new InternalSettings { MaxSessions = 2, MaxSessionExceptions = 2 };
            StatisticsMonitor monitor = CreateMonitor(_Product, _ClosedUri, new AccessInfo(), _Log, limits);
            monitor.StartSession();
            Guid first = monitor.GetStatisticsCopy().CurrentSession.Id;
            monitor.EndSession(0);
            monitor.StartSession();
            monitor.EndSession(0);
            monitor.StartSession();
            for (int i = 1; i <= 3; i++)
            {
                monitor.AddExceptionVerbose("System.Exception", "failure " + i, "", "");
            }
            Statistics stats = monitor.GetStatisticsCopy();
            Assert.Equal(2, stats.Sessions.Count);
            Assert.DoesNotContain(stats.Sessions, s => s.Id == first);
            Assert.Equal(new[] { "failure 2", "failure 3" }, stats.CurrentSession.Exceptions.Select(e => e.ExceptionMessage));
        }

        [Fact]
        public void Failed_sends_are_retried_until_the_attempts_run_out()
        {
            // MaxMessageAttempts is 2 and the retry interval is 1 ms, with a one-hour
            // AutoSendInterval. Against the closed URI exactly two failures must be logged, and
            // the count must still be two after a further 2.5 s.
            InternalSettings retries = new InternalSettings { MaxMessageAttempts = 2, RetrySendInterval = TimeSpan.FromMilliseconds(1), AutoSendInterval = TimeSpan.FromHours(1) };
            StatisticsMonitor monitor = CreateMonitor(_Product, _ClosedUri, new AccessInfo(), _Log, retries);
            monitor.StartSession();
            Assert.True(WaitUntil(() => _Log.CountMessages("Failure") == 2, 6000));
            Thread.Sleep(2500);
            Assert.Equal(2, _Log.CountMessages("Failure"));
        }

        [Fact]
        public void Applying_a_sent_snapshot_keeps_what_was_added_meanwhile()
        {
            // A closed session holds "closed". The open session holds "sent" entries taken into
            // the snapshot, and "meanwhile" is added after the snapshot is taken. Applying the
            // snapshot drops the closed session and the sent entries. It keeps the same open
            // session object and its later exception.
            Statistics stats = new Statistics();
            stats.StartSession("installation");
            stats.CurrentSession.Exceptions.Add(Entry("closed"));
            stats.EndSession();
            stats.StartSession("installation");
            Session open = stats.CurrentSession;
            open.Exceptions.Add(Entry("sent"));
            open.Logs.Add(new LogEntry(TimeSpan.Zero, "sent"));
            Statistics snapshot = stats.CreateSnapshot();
            open.Exceptions.Add(Entry("meanwhile"));
            stats.EndSession();

            stats.ApplySnapshot(snapshot);
            Assert.Same(open, Assert.Single(stats.Sessions));
            Assert.Equal("meanwhile", Assert.Single(open.Exceptions).ExceptionMessage);
            Assert.Empty(open.Logs);
        }

        /// <summary>
        /// Only the message differs between entries; the offset, type and every other argument are
        /// fixed.
        /// </summary>
        private static ExceptionEntry Entry(string message)
        {
            return new ExceptionEntry(TimeSpan.FromSeconds(1), null, "System.Exception", "", "", message, "", new List<DataEntry>(), new List<DataEntry>(), null);
        }
    }
}
