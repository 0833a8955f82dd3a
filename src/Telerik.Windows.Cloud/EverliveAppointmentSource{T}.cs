using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using SyriLin.Sdk.Core.Model.Base;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Represents a source of appointments of a given type that are loaded through the Everlive provider.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="Appointment"/></typeparam>
    public class EverliveAppointmentSource<T> : AppointmentSource, ICloudAppointmentSource where T : ICloudAppointment, SyriLin.Sdk.Core.Model.Interfaces.IDataItem
    {
        private EverliveProvider everliveProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="EverliveAppointmentSource" /> class.
        /// </summary>
        public EverliveAppointmentSource()
        {
            // The result is null when the current provider is not an EverliveProvider, and the
            // load that follows then fails.
            everliveProvider = CloudProvider.Current as EverliveProvider;

            // Fire-and-forget load with no filter; the constructor returns before the data
            // arrives.
            this.LoadAppointments();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EverliveAppointmentSource" /> class.
        /// </summary>
        /// <param name="filter">The default filter which is applied.</param>
        public EverliveAppointmentSource(Expression<Func<T, bool>> filter)
        {

            everliveProvider = CloudProvider.Current as EverliveProvider;

            // Must be assigned before the load starts, because the load passes this filter to the
            // provider.
            this.Filter = filter;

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
        /// Creates appointment as an asynchronous operation.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        public async Task CreateAppointmentAsync(ICloudAppointment appointment)
        {
            // Casts to EverliveAppointment rather than T, so an argument must derive from
            // EverliveAppointment even if T itself does not require that.
            EverliveAppointment newAppointment = appointment as EverliveAppointment;
            if(newAppointment == null)
            {
                throw new ArgumentException("The newAppointment must be of type that inherits from EverliveAppointment.");
            }

            // Creation goes through CloudProvider.CurrentProvider, not the cached everliveProvider
            // used for loading.
            var newIdentifier = await CloudProvider.CurrentProvider.CreateItemAsync(newAppointment);

            // The identifier is assigned locally before the item is added, so later updates and
            // deletes refer to the backend record.
            newAppointment.Id = newIdentifier;
            this.AllAppointments.Add(newAppointment);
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
            // The instance is already in the local list; only the backend is updated, then views
            // are refreshed.
            await  CloudProvider.CurrentProvider.UpdateDataItemAsync(updatedAppointment);

            this.OnDataLoaded();
        }

        /// <summary>
        /// Deletes appointment as an asynchronous operation.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        public async Task DeleteAppointmentAsync(ICloudAppointment appointment)
        {
            EverliveAppointment deletedAppointment = appointment as EverliveAppointment;
            if( deletedAppointment == null )
            {
                throw new ArgumentException("The appointment must be of type that inherits from EverliveAppointment.");
            }
            // Removed locally only when the backend delete succeeds, so a failed delete keeps the
            // item in the view.
			if (await CloudProvider.CurrentProvider.DeleteDataItemAsync(deletedAppointment))
            {
                this.AllAppointments.Remove( deletedAppointment );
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
        /// Gets the filter which is applied when the appointments are loaded.
        /// </summary>
        /// <value>The filter.</value>
        public Expression<Func<T, bool>> Filter
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the <see cref="Appointment"/>.
        /// </summary>
        public Type AppointmentsType
        {
            get
            {
                // Derived from the type argument, so it cannot differ from T.
                return typeof(T);
            }
        }

        private async void LoadAppointments()
        {
            // Only items matching Filter are fetched; without a filter, all items of T are
            // fetched.
            IEnumerable<T> result = await this.everliveProvider.GetItemsAsync<T>(this.Filter);

            // Cleared after the await, so earlier contents remain shown until the new results
            // arrive.
            this.AllAppointments.Clear(); 

            foreach (var data in result)
            {
                // T is constrained only to ICloudAppointment, so items that are not IAppointment
                // are skipped.
                var appointment = data as IAppointment;
                if (appointment != null)
                {
                    this.AllAppointments.Add(appointment);
                }
            }

            this.OnDataLoaded();
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base class filtering.
        /// </summary>
        IEnumerable<IAppointment> ICloudAppointmentSource.GetAppointments(Func<IAppointment, bool> appointmentFilter)
        {
            return base.GetAppointments(appointmentFilter);
        }
    }
}
