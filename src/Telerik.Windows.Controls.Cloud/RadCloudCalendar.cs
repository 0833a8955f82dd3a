/*
 * Calendar control wired to the shared CloudAppointmentSource. On load it clears the selection and
 * uses that source, or null if it is not an AppointmentSource. Any tap sets the hosting page's
 * RadZoomTransition origin to the touch point, if the page has one. Tapping a day cell stores its
 * date as SelectedDate, then opens AgendaViewNavigationUri or the built-in agenda page in the root
 * frame.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    public class RadCloudCalendar : RadCalendar
    {
        private const string AgendaViewLocation = "/Telerik.Windows.Controls.Cloud;component/Calendar/AgendaView.xaml";

        public RadCloudCalendar()
        {
            this.DefaultStyleKey = typeof(RadCloudCalendar);
            this.Tap += this.OnTap;
            this.ItemTap += this.OnItemTap;
        }

        /// <summary>
        /// Optional; when null, item taps open the built-in AgendaView page.
        /// </summary>
        public Uri AgendaViewNavigationUri { get; set; }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            this.SelectedValue = null;

            this.AppointmentSource = CloudAppointmentSource.Current as AppointmentSource;
        }

        void OnTap(object sender, GestureEventArgs e)
        {
            var phoneAppPage = this.FindVisualAncestor<PhoneApplicationPage>();
            if (phoneAppPage == null)
            {
                return;
            }

            var zoomTransition = RadTransitionControl.GetTransition(phoneAppPage) as RadZoomTransition;
            if (zoomTransition == null)
            {
                return;
            }

            zoomTransition.ZoomPoint = e.GetPosition(phoneAppPage);
        }

        void OnItemTap(object sender, CalendarItemTapEventArgs e)
        {
            if (CloudAppointmentSource.Current == null)
            {
                return;
            }

            // Set before navigating because later pages read it; the add/edit page bases its
            // default times on this date.
            CloudAppointmentSource.Current.SelectedDate = (DateTime)e.Item.Date;

            if (this.AgendaViewNavigationUri != null)
            {
                NavigateToPage(this.AgendaViewNavigationUri);
            }
            else
            {
                NavigateToPage(AgendaViewLocation);
            }
        }

        /// <summary>
        /// Both overloads do nothing when the RootVisual is not a PhoneApplicationFrame.
        /// </summary>
        static void NavigateToPage(string pageLocation)
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null)
            {
                frame.Navigate(new Uri(pageLocation, UriKind.RelativeOrAbsolute));
            }
        }

        static void NavigateToPage(Uri pageUri)
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null)
            {
                frame.Navigate(pageUri);
            }
        }
    }
}
