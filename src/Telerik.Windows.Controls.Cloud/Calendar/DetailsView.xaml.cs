/*
 * Read-only page for the selected appointment. Each visit re-reads
 * CloudAppointmentSource.Current.SelectedAppointment, binds it as the DataContext and builds a
 * date and time line, so returning from the edit page shows updated values. Edit opens the
 * add/edit page, which picks up the same selection. Delete asks for confirmation, clears the
 * selection, deletes the appointment and goes back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud.Calendar
{
    public partial class DetailsView : PhoneApplicationPage
    {
        const string AppointmentAddEditLocation = "/Telerik.Windows.Controls.Cloud;component/Calendar/AppointmentAddEdit.xaml";

        ICloudAppointment currentAppointment { get; set; }

        public DetailsView()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Runs on every navigation here, including back from editing, so the text never shows
            // stale values.
            this.UpdateAppointmentDurationInfo();
        }

        void UpdateAppointmentDurationInfo()
        {
            this.currentAppointment = CloudAppointmentSource.Current.SelectedAppointment;
            this.DataContext = currentAppointment;
            this.DateTimeAndDurationText.Text = this.GetDateTimeAndDurationText();
        }

        string GetDateTimeAndDurationText()
        {
            // Three layouts: spanning days gives "date, time - date, time"; a zero-length
            // appointment gives "date, time"; a single day gives "date, start - end".
            if (this.currentAppointment.StartDate.Date != this.currentAppointment.EndDate.Date)
            {
                return string.Format("{0}, {1} - {2}, {3}",
                    this.currentAppointment.StartDate.Date.ToShortDateString(),
                    this.currentAppointment.StartDate.ToShortTimeString(),
                    this.currentAppointment.EndDate.Date.ToShortDateString(),
                    this.currentAppointment.EndDate.ToShortTimeString()
                    );
            }
            else if (this.currentAppointment.StartDate == this.currentAppointment.EndDate)
            {
                return string.Format("{0}, {1}",
                    this.currentAppointment.StartDate.Date.ToShortDateString(),
                    this.currentAppointment.StartDate.ToShortTimeString()
                    );
            }
            else
            {
                return string.Format("{0}, {1} - {2}",
                       this.currentAppointment.StartDate.Date.ToShortDateString(),
                       this.currentAppointment.StartDate.ToShortTimeString(),
                       this.currentAppointment.EndDate.ToShortTimeString()
                       );
            }
        }

        void EditButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri(AppointmentAddEditLocation, UriKind.RelativeOrAbsolute));
        }

        async void DeleteButton_Click(object sender, EventArgs e)
        {
            List<object> buttons = new List<object>();
            buttons.Add("delete");
            buttons.Add("cancel");

            var result = await RadMessageBox.ShowAsync(
                buttons,
                "Delete appointment",
                "This appointment will be deleted.");

            // Only an OK result deletes; any other answer leaves the appointment untouched.
            if (result.Result == DialogResult.OK)
            {
                // Clearing the selection first means the add/edit page, which reads
                // SelectedAppointment, would treat a later visit as a new appointment.
                CloudAppointmentSource.Current.SelectedAppointment = null;
                await CloudAppointmentSource.Current.DeleteAppointmentAsync(this.currentAppointment);

                this.NavigationService.GoBack();
            }
        }
    }
}
