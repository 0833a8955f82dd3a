/*
 * Cloud data item for a notification: an untyped title and message, an active flag, and a
 * TaskToExecute with its untyped argument.
 */
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Cloud
{
    public interface ICloudNotificationItem : ICloudDataItem
    {
        object Title { get; set; }
        object Message { get; set; }
        TaskToExecute TaskToExecute { get; set; }
        object TaskToExecuteArgs { get; set; }
        bool IsActive { get; set; }
    }
}
