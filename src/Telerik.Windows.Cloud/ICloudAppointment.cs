/*
 * Joins the cloud item id contract with the controls' IAppointment contract and adds location and
 * notes text.
 */
using Telerik.Windows.Controls;

namespace Telerik.Windows.Cloud
{
    public interface ICloudAppointment : ICloudDataItem, IAppointment
    {
        string Location { get; set; }
        string Notes { get; set; }
    }
}
