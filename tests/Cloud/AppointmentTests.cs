/*
 * Exercises the appointment sources against the shared cloud backend. Items created through the
 * provider must be loaded by a new source. The source's own create, update and delete calls are
 * then confirmed by reloading into a second source. A typed source with a predicate and an untyped
 * source for the same type show which items each one loads. Every source is obtained through
 * Loaded, which waits for the background load that starts in the constructor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls;
using Xunit;

namespace Tests.Cloud
{
    /// <summary>
    /// Sharing this collection with the other cloud test classes makes xUnit run them one after
    /// another, since each test calls CloudProvider.Init and so replaces the process-wide current
    /// provider.
    /// </summary>
    [Collection("CloudLibrary")]
    public class AppointmentTests
    {
        /// <summary>
        /// A fixed UTC midnight lets hour offsets give predictable times; for example,
        /// AddHours(9.25) ends the standup a quarter hour after its 9:00 start.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2030, 5, 6, 0, 0, 0, DateTimeKind.Utc);

        [Fact]
        public async Task AppointmentSourceLoadsCreatesUpdatesAndDeletes()
        {
            var provider = Backend.InitEverlive();
            var standup = new EverliveAppointment { Subject = "Standup", StartDate = Day.AddHours(9), EndDate = Day.AddHours(9.25) };
            await provider.CreateDataItemAsync(standup);

            var source = await Loaded(() => new EverliveAppointmentSource(), 1);
            Assert.Equal(typeof(EverliveAppointment), source.AppointmentsType);
            Assert.Equal(new[] { "Standup" }, source.AllAppointments.Select(a => a.Subject));

            var review = new EverliveAppointment { Subject = "Review", StartDate = Day.AddHours(14), EndDate = Day.AddHours(15) };
            await source.CreateAppointmentAsync(review);
            Assert.NotEqual(Guid.Empty, review.Id);
            review.Location = "Room 2";
            await source.UpdateAppointmentAsync(review);
            // Deleting the standup leaves only the review, which is what both the filtered query
            // and the reload below expect.
            await source.DeleteAppointmentAsync(source.AllAppointments.OfType<EverliveAppointment>().First(a => a.Subject == "Standup"));

            ICloudAppointmentSource cloudSource = source;
            // The predicate keeps appointments that start at or after noon, and only the 14:00
            // review does.
            Assert.Equal(new[] { "Review" }, cloudSource.GetAppointments(a => a.StartDate >= Day.AddHours(12)).Select(a => a.Subject));
            var reloaded = await Loaded(() => new EverliveAppointmentSource(), 1);
            Assert.Equal("Room 2", reloaded.AllAppointments.Cast<EverliveAppointment>().Single().Location);

            // Product is not an appointment type, so the constructor rejects it. Creating a plain
            // ICloudAppointment also fails, and the count of one shows that nothing was added.
            Assert.Throws<ArgumentException>(() => new EverliveAppointmentSource(typeof(Product)));
            await Assert.ThrowsAsync<ArgumentException>(() => source.CreateAppointmentAsync(new PlainAppointment()));
            Assert.Single(source.AllAppointments);
        }

        [Fact]
        public async Task TypedAppointmentSourceLoadsOnlyWhatItsFilterMatches()
        {
            var provider = Backend.InitEverlive();
            await provider.CreateDataItemAsync(new Meeting { Subject = "Planning", StartDate = Day, EndDate = Day.AddHours(1) });
            await provider.CreateDataItemAsync(new Meeting { Subject = "Doctor", StartDate = Day, EndDate = Day.AddHours(1), IsPrivate = true });

            var typed = await Loaded(() => new EverliveAppointmentSource<Meeting>(m => !m.IsPrivate), 1);
            Assert.Equal(typeof(Meeting), ((ICloudAppointmentSource)typed).AppointmentsType);
            Assert.Equal(new[] { "Planning" }, typed.AllAppointments.Select(a => a.Subject));

            // Without a predicate, the source built from the Meeting type loads both meetings,
            // including the private one.
            var untyped = await Loaded(() => new EverliveAppointmentSource(typeof(Meeting)), 2);
            Assert.Equal(2, untyped.AllAppointments.Count);
        }

        /// <summary>The sources load in the background from their constructor; waits until the expected count arrived.</summary>
        private static async Task<T> Loaded<T>(Func<T> create, int count) where T : AppointmentSource
        {
            var source = create();
            // There are at most 200 waits of 25 ms, about five seconds, before the count check
            // below decides the result.
            for (int i = 0; i < 200 && source.AllAppointments.Count < count; i++)
            {
                await Task.Delay(25);
            }

            // The extra pause lets any surplus items arrive, so a source that loads too many fails
            // the equality check instead of passing as soon as the count is first reached.
            await Task.Delay(50);
            Assert.Equal(count, source.AllAppointments.Count);
            return source;
        }

        private class PlainAppointment : ICloudAppointment
        {
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public string Subject { get; set; }
            public string Location { get; set; }
            public string Notes { get; set; }

            public Guid GetId()
            {
                return Guid.Empty;
            }
        }
    }
}
