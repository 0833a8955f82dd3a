/*
 * Turns an appointment into an agenda subtitle, appending the location in parentheses when it is
 * set. The last slice of a multi-day appointment shows a range from the original start date to its
 * end time. Other slices are measured by the full original appointment, and whole appointments are
 * measured directly.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud.Calendar.Converters
{
    public class AppointmentToDurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var appointment = (ICloudAppointment)value;

            if (appointment is PartialAppointment)
            {
                var partialAppointment = appointment as PartialAppointment;
                // A slice ending where its original ends is the final piece, e.g. an original from
                // Monday 09:00 to Wednesday 11:00 shows Monday's short date "to 11:00" on its
                // Wednesday slice.
                if (partialAppointment.EndDate == partialAppointment.OriginalAppointment.EndDate)
                {
                    var result = this.GetEndingDurationString(partialAppointment.OriginalAppointment);
                    if (!string.IsNullOrEmpty(appointment.Location))
                    {
                        return string.Format("{0} ({1})", result, appointment.Location);
                    }

                    return result;
                }

                // Earlier slices fall through with the original, so they report the whole length
                // rather than the slice's own.
                appointment = partialAppointment.OriginalAppointment as ICloudAppointment;
            }

            var appointmentDuration = appointment.EndDate - appointment.StartDate;
            var durationString = this.GetDurationString(appointmentDuration);
            if (!string.IsNullOrEmpty(appointment.Location))
            {
                return string.Format("{0} ({1})", durationString, appointment.Location);
            }

            return durationString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        string GetEndingDurationString(IAppointment appointment)
        {
            return string.Format("{0} to {1}", appointment.StartDate.ToShortDateString(), appointment.EndDate.ToShortTimeString());
        }

        /// <summary>
        /// Keeps only the two largest units, days then hours or hours then minutes, e.g. 1 day 2
        /// hours 30 minutes gives "1 day, 2 hours". Values of exactly 1 use the singular text, and
        /// zero or negative spans give "0 minutes".
        /// </summary>
        string GetDurationString(TimeSpan appointmentDuration)
        {
            var days = appointmentDuration.Days;
            var hours = appointmentDuration.Hours;
            var minutes = appointmentDuration.Minutes;
            var daysString = days > 1 ? string.Format("{0} days", days) : "1 day";
            var hoursString = hours > 1 ? string.Format("{0} hours", hours) : "1 hour";
            var minutesString = minutes > 1 ? string.Format("{0} minutes", minutes) : "1 minute";

            if (days > 0)
            {
                if (hours > 0)
                {
                    return daysString + ", " + hoursString;
                }

                return daysString;
            }
            else if (hours > 0)
            {
                if (minutes > 0)
                {
                    return hoursString + ", " + minutesString;
                }

                return hoursString;
            }
            else if (minutes > 0)
            {
                return minutesString;
            }
            else
            {
                return "0 minutes";
            }
        }
    }
}
