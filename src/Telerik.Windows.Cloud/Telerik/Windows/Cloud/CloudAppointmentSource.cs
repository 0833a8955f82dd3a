namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Holds the appointment source that the cloud calendar pages work with; the application sets it.
    /// </summary>
    public static class CloudAppointmentSource
    {
        public static ICloudAppointmentSource Current { get; set; }
    }
}
