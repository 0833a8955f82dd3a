/*
 * A phone page that edits the selected appointment, or builds a new one, and saves it through the
 * shared CloudAppointmentSource. The constructor loads the item into the data form and hooks two
 * field handlers. The field-created handler seeds empty start and end pickers with defaults. The
 * value-changed handler keeps the end a fixed duration after the start. Save commits the form, and
 * the Committed handler fills a blank subject, creates or updates the appointment depending on its
 * id, then navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls.DataForm;

namespace Telerik.Windows.Controls.Cloud.Calendar
{
    public partial class AppointmentAddEdit : PhoneApplicationPage
    {
        readonly TimeSpan DefaultAppointmentDuration = TimeSpan.FromHours(1);
        const string DefaultAppointmentSubject = "(no subject)";
        const string DefaultEditAppointmentText = "EDIT APPOINTMENT";
        const string DefaultNewAppointmentText = "NEW APPOINTMENT";

        ICloudAppointment currentAppointment { get; set; }

        /// <summary>
        /// Gap kept between start and end when the start moves; it starts at one hour, is
        /// recomputed whenever the end is edited, and never drops below zero.
        /// </summary>
        TimeSpan currentDuration;

        public AppointmentAddEdit()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because it writes TitleTextBlock and the
            // SelectedAppointment form.
            this.LoadCurrentItem();

            this.currentDuration = this.DefaultAppointmentDuration;

            this.SelectedAppointment.Committed += this.OnSelectedAppointment_Committed;
        }

        void LoadCurrentItem()
        {
            if (CloudAppointmentSource.Current.SelectedAppointment != null)
            {
                this.TitleTextBlock.Text = DefaultEditAppointmentText;

                this.currentAppointment = CloudAppointmentSource.Current.SelectedAppointment;
            }
            else
            {
                this.TitleTextBlock.Text = DefaultNewAppointmentText;

                // A null selection means a new item; AppointmentsType needs a parameterless
                // constructor, and the as-cast yields null if the type is not an
                // ICloudAppointment.
                this.currentAppointment = Activator.CreateInstance(CloudAppointmentSource.Current.AppointmentsType) as ICloudAppointment;
            }

            this.SelectedAppointment.CurrentItem = this.currentAppointment;

            this.SelectedAppointment.DataFieldCreated += this.OnSelectedAppointment_DataFieldCreated;

            this.SelectedAppointment.DataFieldValueChanged += this.OnSelectedAppointment_DataFieldValueChanged;
        }

        void OnSelectedAppointment_DataFieldValueChanged(object sender, DataFieldValueChangedEventArgs e)
        {
            // Moving the start shifts the end picker by the remembered duration, e.g. a new start
            // of 10:00 with a 1 hour gap gives 11:00. Each editor is a Grid whose first child must
            // be the RadTimePicker, or the casts throw.
            if (e.AssociatedField.PropertyKey == "StartDate")
            {
                var endDateDataFormField = this.SelectedAppointment.FindFieldByPropertyName("EndDate");
                var endDateGrid = (Grid)endDateDataFormField.EditorElement;
                var timePicker = (RadTimePicker)endDateGrid.Children[0];
                var start = (DateTime)e.AssociatedField.Value;
                var end = start.Add(this.currentDuration);
                timePicker.Value = end;
            }

            if (e.AssociatedField.PropertyKey == "EndDate")
            {
                var startDateDataFormField = this.SelectedAppointment.FindFieldByPropertyName("StartDate");

                // Example: an end of 09:30 against a start of 10:00 gives -30 minutes, so the gap
                // is clamped to zero and the start picker is pulled back to 09:30.
                this.currentDuration = (DateTime)e.AssociatedField.Value - (DateTime)startDateDataFormField.Value;

                if (this.currentDuration < TimeSpan.Zero)
                {
                    this.currentDuration = TimeSpan.Zero;

                    var startDateGrid = (Grid)startDateDataFormField.EditorElement;
                    var timePicker = (RadTimePicker)startDateGrid.Children[0];
                    timePicker.Value = (DateTime)e.AssociatedField.Value;
                }
            }
        }

        void OnSelectedAppointment_DataFieldCreated(object sender, DataFieldCreatedEventArgs e)
        {
            if (e.AssociatedField.PropertyKey == "StartDate" || e.AssociatedField.PropertyKey == "EndDate")
            {
                // A field that already holds a real date, as when editing an existing appointment,
                // keeps it; only unset MinValue fields get defaults.
                if ((DateTime)e.AssociatedField.Value != DateTime.MinValue)
                {
                    return;
                }

                var editor = ((ContentControl)e.AssociatedField).Content as Grid;
                var timePicker = editor.FindVisualDescendant<RadTimePicker>();

                DateTime defaultDateTime;
                // Another day defaults to noon of the selected date; today defaults to the next
                // whole hour, e.g. 15:00 at 14:20, or midnight of the next day after 23:00.
                if (CloudAppointmentSource.Current.SelectedDate != DateTime.Today)
                {
                    defaultDateTime = CloudAppointmentSource.Current.SelectedDate.AddHours(12);
                    defaultDateTime = new DateTime(defaultDateTime.Ticks, DateTimeKind.Local);
                }
                else
                {
                    defaultDateTime = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
                }

                // End defaults one hour after the start default, matching the initial one-hour
                // gap.
                if (e.AssociatedField.PropertyKey == "EndDate")
                {
                    defaultDateTime = defaultDateTime.AddHours(1);
                }


                // The picker is set through the dispatcher, so the assignment runs after this
                // field-created call has returned.
                this.Dispatcher.BeginInvoke(() => 
                {
                    timePicker.Value = defaultDateTime;
                });
            }
        }

        void OnCancelButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        void OnSaveButton_Click(object sender, EventArgs e)
        {
            this.SelectedAppointment.Commit();
        }

        async void OnSelectedAppointment_Committed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.currentAppointment.Subject))
            {
                this.currentAppointment.Subject = DefaultAppointmentSubject;
            }

            // An empty Guid marks an appointment not yet stored, so it is created rather than
            // updated.
            if (this.currentAppointment.GetId() == Guid.Empty)
            {
                await CloudAppointmentSource.Current.CreateAppointmentAsync(this.currentAppointment);
            }
            else
            {
                await CloudAppointmentSource.Current.UpdateAppointmentAsync(this.currentAppointment);
            }

            this.NavigationService.GoBack();
        }
    }
}
