/*
 * WPF value converter for bindings that inverts visibility: Hidden or Collapsed becomes Visible,
 * and Visible becomes Hidden. It works one way only, because ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SyriLin.WP.App.Wizard.Converters
{
    public class InvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is not a Visibility, including null.
            Visibility visibility = (Visibility)value;

            if (visibility == System.Windows.Visibility.Hidden || visibility == System.Windows.Visibility.Collapsed)
                return System.Windows.Visibility.Visible;

            // Returns Hidden rather than Collapsed, so the element keeps its layout space while it
            // is invisible.
            return System.Windows.Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
