/*
 * Formats a date group header as "TODAY" when it falls on the current local date. Otherwise it
 * uses the full weekday, month name, two-digit day and year, in the current UI culture.
 */
using System;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Cloud.Calendar.Converters
{
    public class DayHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dateTime = (DateTime)value;
            if (DateTime.Now.Date == dateTime.Date)
            {
                return "TODAY";
            }

            // Uppercasing is culture-invariant even though the names come from the UI culture.
            return dateTime.ToString("dddd, MMMM dd, yyyy", System.Globalization.CultureInfo.CurrentUICulture).ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
