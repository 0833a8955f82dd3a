/*
 * Checks PartialAppointment, which wraps an appointment with a start and end of its own. The slice
 * copies subject, location and notes, keeps its own dates and reports the original's id. Editing
 * the slice raises PropertyChanged without touching the original. A null original gives a
 * placeholder with empty texts.
 */
using System;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls.Cloud.Calendar;
using Xunit;

namespace Tests.Controls
{
    // PartialAppointment is the one part of the phone controls that loads under Mono: the agenda's per-day slice of
    // an appointment.
    public class PartialAppointmentTests
    {
        [Fact]
        public void SliceCopiesTheTextsKeepsItsOwnDatesAndReportsTheOriginalsId()
        {
            var original = new EverliveAppointment
            {
                Id = Guid.NewGuid(),
                Subject = "Review",
                Location = "Room 1",
                Notes = "Bring notes",
                StartDate = new DateTime(2026, 3, 2, 10, 0, 0),
                EndDate = new DateTime(2026, 3, 4, 12, 0, 0),
            };

            // The slice's bounds lie inside the original's span and must come back exactly as
            // given.
            var slice = new PartialAppointment(original, new DateTime(2026, 3, 3), new DateTime(2026, 3, 4));
            string changed = null;
            slice.PropertyChanged += (sender, e) => changed = e.PropertyName;
            // Editing the slice raises PropertyChanged for Subject, while the original's subject
            // stays unchanged.
            slice.Subject = "Edited";

            Assert.Equal(new DateTime(2026, 3, 3), slice.StartDate);
            Assert.Equal(new DateTime(2026, 3, 4), slice.EndDate);
            Assert.Equal("Room 1", slice.Location);
            Assert.Equal("Bring notes", slice.Notes);
            Assert.Equal(original.GetId(), slice.GetId());
            Assert.Same(original, slice.OriginalAppointment);
            Assert.Equal("Subject", changed);
            Assert.Equal("Review", original.Subject);
        }

        [Fact]
        public void EmptyDayPlaceholderHasEmptyTexts()
        {
            // A null original must give empty strings, not null, for every text.
            var placeholder = new PartialAppointment(null, DateTime.Today, DateTime.Today);

            Assert.Equal(string.Empty, placeholder.Subject);
            Assert.Equal(string.Empty, placeholder.Location);
            Assert.Equal(string.Empty, placeholder.Notes);
            Assert.Null(placeholder.OriginalAppointment);
        }
    }
}
