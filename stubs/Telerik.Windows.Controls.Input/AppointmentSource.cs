// Stand-in for the calendar control's appointment source (maker's phone control library): holds the appointments,
// raises DataLoaded and filters them; FetchData is left to the concrete source.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.Windows.Controls
{
    public abstract class AppointmentSource
    {
        private readonly ObservableCollection<IAppointment> allAppointments = new ObservableCollection<IAppointment>();

        public event EventHandler DataLoaded;

        public ObservableCollection<IAppointment> AllAppointments
        {
            get { return this.allAppointments; }
        }

        public abstract void FetchData(DateTime startDate, DateTime endDate);

        public virtual IEnumerable<IAppointment> GetAppointments(Func<IAppointment, bool> appointmentFilter)
        {
            return this.allAppointments.Where(appointmentFilter).ToList();
        }

        protected virtual void OnDataLoaded()
        {
            var handler = this.DataLoaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
