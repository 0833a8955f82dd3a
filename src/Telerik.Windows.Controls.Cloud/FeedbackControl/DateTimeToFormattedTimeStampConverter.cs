/*
 * Turns a nullable DateTime into timestamp text for a binding: an empty string for null, only the
 * short time for a value dated today, and otherwise the short date, a comma and the short time.
 */
using System;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Cloud.FeedbackControl
{
    public class DateTimeToFormattedTimeStampConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed DateTime or null unboxes here; any other type throws InvalidCastException.
            DateTime? dtValue = (DateTime?)value;
            if (!dtValue.HasValue)
            {
                return string.Empty;
            }

            // Only the date part is compared, so 23:59 yesterday shows as date and time, while
            // 00:01 today shows just the time.
            if (dtValue.Value.Date == DateTime.Today)
            {
                return dtValue.Value.ToShortTimeString();
            }

            return dtValue.Value.ToShortDateString() + ", " + dtValue.Value.ToShortTimeString();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
