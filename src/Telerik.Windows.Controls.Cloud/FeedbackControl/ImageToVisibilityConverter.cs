/*
 * Binding converter that shows an element only when the bound value is a BitmapImage and collapses
 * it otherwise, so the element takes no layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls.Cloud.FeedbackControl
{
    public class ImageToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast gives null for null input and for any other image source type, so all of
            // those collapse.
            var image = value as BitmapImage;

            return (image != null) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
