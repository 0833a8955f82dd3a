using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using SyriLin.Sdk.Core.Model.Base;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Represents a source of appointments that are loaded through the current cloud provider.
    /// </summary>
    public class EverliveAppointmentSource : AppointmentSource, ICloudAppointmentSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EverliveAppointmentSource" /> class.
        /// </summary>
        public EverliveAppointmentSource()
        {
            // Must be set before loading starts, because the load reads this type to choose which
            // items to fetch.
            AppointmentsType = typeof(EverliveAppointment);

            // The load is fire-and-forget: the constructor returns before any appointments arrive,
            // and a failure surfaces only through the async void method.
            this.LoadAppointments();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EverliveAppointmentSource" /> class.
        /// </summary>
        /// <param name="appointmentsType">The type of the appointments, which must inherit from <see cref="EverliveAppointment"/>.</param>
        public EverliveAppointmentSource(Type appointmentsType)
        {
            // The type is checked up front so a wrong type fails here rather than at load time.
            if(!typeof(EverliveAppointment).IsAssignableFrom(appointmentsType))
            {
                throw new ArgumentException("The ItemsType must inherits from EverliveAppointment.");
            }
            AppointmentsType = appointmentsType;

            this.LoadAppointments();
        }

        /// <summary>
        /// Gets the selected date.
        /// </summary>
        /// <value>The selected date.</value>
        public DateTime SelectedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the selected appointment.
        /// </summary>
        /// <value>The selected appointment.</value>
        public ICloudAppointment SelectedAppointment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the type of the <see cref="Appointment"/>.
        /// </summary>
        public Type AppointmentsType
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates appointment as an asynchronous operation.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        public async Task CreateAppointmentAsync(ICloudAppointment appointment)
        {
            // Only EverliveAppointment instances can be sent to the provider; any other
            // ICloudAppointment, or null, is rejected.
            EverliveAppointment newAppointment = appointment as EverliveAppointment;
            if(newAppointment == null)
            {
                throw new ArgumentException("The newAppointment must be of type that inherits from EverliveAppointment.");
            }

            // The appointment is added locally only after the backend returns its identifier, so a
            // failed create leaves the local list unchanged.
            var newIdentifier = await CloudProvider.CurrentProvider.CreateItemAsync(newAppointment);

            newAppointment.Id = newIdentifier;
            this.AllAppointments.Add(newAppointment);
            // Raises the data-loaded notification so views pick up the added appointment.
            this.OnDataLoaded();
        }

        /// <summary>
        /// Updates appointment as an asynchronous operation.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        public async Task UpdateAppointmentAsync(ICloudAppointment appointment)
        {
            EverliveAppointment updatedAppointment = appointment as EverliveAppointment;
            if(updatedAppointment == null)
            {
                throw new ArgumentException("The appointment must be of type that inherits from EverliveAppointment.");
            }
            // The appointment object is already in the local list, so only the backend needs
            // updating before views are notified.
            await CloudProvider.CurrentProvider.UpdateDataItemAsync(updatedAppointment);

            this.OnDataLoaded();
        }

        /// <summary>
        /// Deletes appointment as an asynchronous operation.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        public async Task DeleteAppointmentAsync(ICloudAppointment appointment)
        {
            EverliveAppointment deletedAppointment = appointment as EverliveAppointment;
            if(deletedAppointment == null)
            {
                throw new ArgumentException("The appointment must be of type that inherits from EverliveAppointment.");
            }
            // The local removal happens only when the backend delete succeeds; if it fails, the
            // appointment stays in the local list as it stays in the backend.
			if (await CloudProvider.CurrentProvider.DeleteDataItemAsync(deletedAppointment))
            {
                this.AllAppointments.Remove(deletedAppointment);
            }

            this.OnDataLoaded();
        }

        /// <summary>
        /// Does nothing; the appointments are loaded once when the source is created.
        /// </summary>
        public override void FetchData(DateTime startDate, DateTime endDate)
        {
        }

        /// <summary>
        /// Replaces the whole local list with the backend contents; items that do not implement
        /// IAppointment are skipped.
        /// </summary>
        private async void LoadAppointments()
        {
            IEnumerable<ICloudDataItem> result = await CloudProvider.CurrentProvider.GetItemsByTypeAsync(this.AppointmentsType);

            // Cleared only after the fetch completes, so the old list stays visible while the
            // request is pending.
            this.AllAppointments.Clear();

            foreach(var data in result)
            {
                var appointment = data as IAppointment;
                if( appointment != null)
                {
                    this.AllAppointments.Add(appointment);
                }                
            }

            this.OnDataLoaded();
        }

        /// <summary>
        /// Explicit implementation that exposes the base filtering through the interface.
        /// </summary>
        IEnumerable<IAppointment> ICloudAppointmentSource.GetAppointments(Func<IAppointment, bool> appointmentFilter)
        {
                        return base.GetAppointments(appointmentFilter);
        }
    }
}
