/*
 * Cloud data item for one feedback message, with a sender user id, an untyped message body, a
 * creation date and new and deleted flags.
 */
using System;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Cloud
{
    public interface ICloudFeedbackItem : ICloudDataItem
    {
        bool IsSentByDeveloper { get; set; }
        Guid UserId { get; set; }
        object Message { get; set; }
        bool IsNew { get; set; }
        bool IsDeleted { get; set; }
        DateTime CreationDate { get; set; }
    }
}
