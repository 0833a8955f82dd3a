using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Represents an appointments source which may support editing capabilities
    /// </summary>
    /// <remarks>
    /// When the modal form is being edited by the user, the source is responsible for providing the create/update/delete API
    /// </remarks>
    public interface ICloudAppointmentSource
    {
        /// <summary>
        /// The concrete appointment type this source works with.
        /// </summary>
        System.Type AppointmentsType { get; }

        DateTime SelectedDate { get; set; }
        ICloudAppointment SelectedAppointment { get; set; }

        Task CreateAppointmentAsync(ICloudAppointment appointment);
        Task UpdateAppointmentAsync(ICloudAppointment appointment);
        Task DeleteAppointmentAsync(ICloudAppointment appointment);

        /// <summary>
        /// The filter decides which appointments are returned.
        /// </summary>
        IEnumerable<IAppointment> GetAppointments(Func<IAppointment, bool> appointmentFilter);
    }
}
