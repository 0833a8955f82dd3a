/*
 * Checks three analytics behaviours. The user's accept state and postpone counter survive Save and
 * a fresh load. A monitor session for a product named like the test assembly leaves that saved
 * choice as it was. The COM-facing version event arguments format the release date the same way
 * whatever the thread culture is.
 */
using System;
using System.Globalization;
using System.Threading;
using DALRORO.Analytics.Monitor;
using DALRORO.Analytics.Monitor.Model;
using Xunit;

namespace DeveloperTools.Tests.Analytics
{
    public class UserAcceptanceAndFormatTests
    {
        [Fact]
        public void User_acceptance_round_trips_through_the_default_storage()
        {
            UserAcceptanceInfo info = new UserAcceptanceInfo();
            Assert.False(string.IsNullOrEmpty(info.DefaultInfoTxt));
            // Both values differ from what an earlier run left in the store.
            UserAcceptState state = info.AcceptState == UserAcceptState.Rejected ? UserAcceptState.Accepted : UserAcceptState.Rejected;
            int counter = info.PostponeCounter + 1;
            info.AcceptState = state;
            info.PostponeCounter = counter;
            info.Save();

            // A new instance reads from storage, so matching values show that Save wrote both
            // fields and the object did not just keep them in memory.
            UserAcceptanceInfo loaded = new UserAcceptanceInfo();
            Assert.Equal(state, loaded.AcceptState);
            Assert.Equal(counter, loaded.PostponeCounter);
        }

        [Fact]
        public void Statistics_of_a_product_named_like_the_assembly_leave_the_saved_choice_alone()
        {
            UserAcceptanceInfo info = new UserAcceptanceInfo { AcceptState = UserAcceptState.Accepted, PostponeCounter = 7 };
            info.Save();
            RecordingLog log = new RecordingLog();
            // The product name is the test assembly's own name and the endpoint is a newly chosen
            // loopback port. The test checks only that a full start and end of a session leaves
            // the stored Accepted state and counter of 7 unchanged.
            StatisticsMonitor monitor = AnalyticsTestUtil.CreateMonitor(GetType().Assembly.GetName().Name, new Uri("http://127.0.0.1:" + AnalyticsTestUtil.FreePort() + "/"), new AccessInfo(), log);
            monitor.StartSession();
            monitor.EndSession(0);
            UserAcceptanceInfo loaded = new UserAcceptanceInfo();
            Assert.Equal(UserAcceptState.Accepted, loaded.AcceptState);
            Assert.Equal(7, loaded.PostponeCounter);
        }

        [Fact]
        public void Release_date_is_formatted_invariantly_under_any_culture()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // Cloning the invariant culture gives a writable copy. With a dot as its time
            // separator, any culture-sensitive formatting would fail against the colon-separated
            // expected text.
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.TimeSeparator = ".";
            try
            {
                Thread.CurrentThread.CurrentCulture = culture;
                VersionAvailableEventArgs args = new VersionAvailableEventArgs(new Version(2, 0), "", "", new Version(1, 0), false, new DateTime(2024, 3, 5, 14, 7, 9), "");
                Assert.Equal("2024-03-05 14:07:09", new VersionAvailableEventArgsCOM(args).ReleaseDate);
            }
            finally
            {
                // Restoring the culture in finally keeps the dot separator from reaching later
                // tests on this thread, even when the assertion throws.
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
