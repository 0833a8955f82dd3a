using System;
using System.Globalization;
using System.Threading;
using DALRORO.Analytics.Monitor;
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

            UserAcceptanceInfo loaded = new UserAcceptanceInfo();
            Assert.Equal(state, loaded.AcceptState);
            Assert.Equal(counter, loaded.PostponeCounter);
        }

        [Fact]
        public void Release_date_is_formatted_invariantly_under_any_culture()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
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
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
