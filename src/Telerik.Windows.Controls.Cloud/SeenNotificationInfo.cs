using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// Represents a notification seen by the application.
    /// </summary>
    public class SeenNotificationInfo
    {
        /// <summary>
        /// Gets or sets the id of the seen notification.
        /// </summary>
        public Guid NotificationId { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the notification was watched.
        /// </summary>
        public DateTime SeenAt { get; set; }
    }
}
