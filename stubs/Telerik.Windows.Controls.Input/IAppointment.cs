// Stand-in for the calendar control's appointment contract (maker's phone control library): the members the cloud code reads.
using System;

namespace Telerik.Windows.Controls
{
    public interface IAppointment
    {
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        string Subject { get; set; }
    }
}
