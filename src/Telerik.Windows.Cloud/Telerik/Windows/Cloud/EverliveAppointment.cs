using System;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Appointment stored through the Everlive provider; the appointment sources load and edit items of this type.
    /// </summary>
    public class EverliveAppointment : EverliveDataItem, ICloudAppointment
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Subject { get; set; }

        public string Location { get; set; }

        public string Notes { get; set; }
    }
}
