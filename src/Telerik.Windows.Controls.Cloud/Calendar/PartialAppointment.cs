/*
 * One day's slice of an appointment, or a placeholder when the original is null. Start and end are
 * fixed at construction and read-only. Subject, location and notes are copied once from the
 * original; later edits change only this slice and raise change notifications. GetId forwards to
 * the original.
 */
using System;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud.Calendar
{
    public class PartialAppointment : ViewModelBase, ICloudAppointment
    {
        ICloudAppointment originalAppointment { get; set; }

        DateTime startDate { get; set; }

        DateTime endDate { get; set; }

        string subject;

        string location;

        string notes;

        public PartialAppointment(ICloudAppointment originalAppointment, DateTime startDate, DateTime endDate)
        {
            this.originalAppointment = originalAppointment;
            this.startDate = startDate;
            this.endDate = endDate;

            // A placeholder gets empty strings, so bound text shows blanks instead of nulls.
            if (this.OriginalAppointment == null)
            {
                this.location = this.subject = this.notes = string.Empty;
            }
            else
            {
                this.location = originalAppointment.Location;
                this.subject = originalAppointment.Subject;
                this.notes = originalAppointment.Notes;
            }
        }

        /// <summary>
        /// Exposed as IAppointment; callers check it for null to spot placeholders and cast it back
        /// to ICloudAppointment when they need more.
        /// </summary>
        public IAppointment OriginalAppointment
        {
            get
            {
                return this.originalAppointment;
            }
        }

        public string Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
                this.OnPropertyChanged("Location");
            }
        }

        public string Notes
        {
            get
            {
                return this.notes;
            }
            set
            {
                this.notes = value;
                this.OnPropertyChanged("Notes");
            }
        }

        public Guid GetId()
        {
            return this.originalAppointment.GetId();
        }

        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
        }

        public string Subject
        {
            get
            {
                return this.subject;
            }
            set
            {
                this.subject = value;
                this.OnPropertyChanged("Subject");
            }
        }
    }
}
