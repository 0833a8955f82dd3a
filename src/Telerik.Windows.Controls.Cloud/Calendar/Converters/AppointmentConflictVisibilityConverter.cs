/*
 * Binding converter that shows a conflict marker only when a DataGroup holds more than one item,
 * and collapses it for zero or one. The bound value must be a DataGroup or the cast throws, and
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Cloud.Calendar.Converters
{
    public class AppointmentConflictVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var conflictGroup = (DataGroup)value;
            return conflictGroup.Items.Cast<object>().Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
