/*
 * Maps a RegistrationDisplayMode flag value to Visibility for one of two fields chosen by the
 * binding's converter parameter. "password" is visible when RepeatPassword is set, "email" when
 * Email is set, and any other parameter collapses; conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Cloud
{
	/// <summary>
	/// Converts a <see cref="RegistrationDisplayMode"/> value to a <see cref="Visibility"/>.
	/// </summary>
	public class RegistrationDisplayModeToVisibilityConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			RegistrationDisplayMode mode = ( RegistrationDisplayMode )value;
			string field = parameter.ToString();

			// Each field checks its own flag bit, so a mode with both RepeatPassword and Email set
			// shows both fields.
			switch( field )
			{
				case "password" :
					return ( mode & RegistrationDisplayMode.RepeatPassword ) != RegistrationDisplayMode.RepeatPassword ? Visibility.Collapsed : Visibility.Visible;

				case "email" :
					return ( mode & RegistrationDisplayMode.Email ) != RegistrationDisplayMode.Email ? Visibility.Collapsed : Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException();
		}
	}
}
