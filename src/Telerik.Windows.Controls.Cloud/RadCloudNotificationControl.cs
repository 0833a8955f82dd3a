/*
 * Shows cloud notifications as message boxes and remembers which ones the user has seen, so that
 * later queries can leave them out. The constructor reads the seen list from an XML file in
 * isolated storage and builds an id list from it. That id list goes to
 * CloudProvider.CurrentProvider when counting new notifications or fetching the first one. Showing
 * a notification waits for the message box, runs the item's task if the user presses OK and the
 * task has string arguments, then marks the item seen. Marking it seen appends to both lists and
 * rewrites the file; when MaxNotificationsPeriod is set, entries older than that period are
 * dropped on each save.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// Represents a helper class that is used to show notification items retrieved from cloud server.
    /// </summary>
    public class RadCloudNotificationControl : RadControl
    {
        /// <summary>
        /// Both SaveSeenNotificationsInfo and GetSeenNotificationsInfo use this name, so the data
        /// written by one is what the other reads at the next construction.
        /// </summary>
        private const string SavedNotificationsFileName = "TelerikShownNotificationData.xml";

        /// <summary>
        /// Passed unchanged to every provider query, so it fixes which notification items this
        /// instance asks for.
        /// </summary>
        private Type itemsType;

        /// <summary>
        /// The list that gets saved; it pairs each id with the local time it was marked seen.
        /// </summary>
        private List<SeenNotificationInfo> seenNotificationsInfo;

        /// <summary>
        /// Holds the same ids without times, for provider queries and CheckIfNotificationIsNew. A
        /// save with a period set trims seenNotificationsInfo in place but not this list, so ids
        /// trimmed from the file stay here until the next construction.
        /// </summary>
        private List<Guid> seenNotificationsIds;

        /// <summary>
        /// Initializes a new instance of the RadCloudNotificationControl class.
        /// Initializes a new instance of the RadCloudNotificationControl with the specified type of the notifcation items that will be shown.
        /// </summary>
        /// <param name="notificationItemType">The type of the notification items to show.</param>
        public RadCloudNotificationControl(Type notificationItemType)
        {
            this.itemsType = notificationItemType;
            // If the file is missing or cannot be read, an empty list comes back, so every
            // notification counts as new.
            this.seenNotificationsInfo = GetSeenNotificationsInfo();
            this.seenNotificationsIds = new List<Guid>();
            foreach (var seenNotificationInfo in this.seenNotificationsInfo)
            {
                this.seenNotificationsIds.Add(seenNotificationInfo.NotificationId);
            }
        }

        /// <summary>
        /// Gets or sets the maximum period for notifications to show.
        /// </summary>
        public TimeSpan? MaxNotificationsPeriod { get; set; }

        /// <summary>
        /// Gets or sets the maximum notifications count that will be queried from the server.
        /// </summary>
        public int? MaxNotificationsCount { get; set; }

        /// <summary>
        /// Gets the count of the new notifications.
        /// </summary>
        public async Task<int> GetNewNotificationsCount()
        {
            // The seen ids are passed along with both limits, and null limits are passed through
            // as they are.
            return await CloudProvider.CurrentProvider.GetNewNotificationItemsCountAsync(this.itemsType, this.seenNotificationsIds, this.MaxNotificationsPeriod, this.MaxNotificationsCount);
        }

        /// <summary>
        /// Show the first new notification.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an API and as such has to be an instance method.")]
        public async Task ShowFirstNotificationAsync()
        {
            // Only the period limit is passed here; MaxNotificationsCount takes no part in picking
            // the first notification.
            var notificationItem = await CloudProvider.CurrentProvider.GetFirstNotification(this.itemsType, this.seenNotificationsIds, this.MaxNotificationsPeriod);

            // When the provider returns null, nothing is shown and nothing is marked seen.
            if (notificationItem != null)
            {
                await this.ShowNotificationAsync(notificationItem);
            }
        }

        /// <summary>
        /// Show the specified notification.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an API and as such has to be an instance method.")]
        public async Task ShowNotificationAsync(ICloudNotificationItem notificationItem)
        {
            // An item whose task is None gets only an OK button; any other task also gets Cancel,
            // so the user can decline it.
            MessageBoxButtons buttonsVariant = notificationItem.TaskToExecute == TaskToExecute.None ?
                        MessageBoxButtons.Ok : MessageBoxButtons.OkCancel;

            var messageBoxClosedArgs = await RadMessageBox.ShowAsync(notificationItem.Title, buttonsVariant, notificationItem.Message, null, false, true, HorizontalAlignment.Stretch, VerticalAlignment.Top);

            // The as-cast gives null when the arguments are not a string, and the task is then
            // skipped even after OK.
            var executableContent = notificationItem.TaskToExecuteArgs as string;
            if (messageBoxClosedArgs.Result == DialogResult.OK && !string.IsNullOrEmpty(executableContent))
            {
                this.ExecuteNotificationTask(notificationItem.TaskToExecute, executableContent);
            }

            // Marking happens whichever button was pressed, so a notification the user cancelled
            // is still excluded from later seen-aware queries.
            this.MarkNotificationAsSeen(notificationItem);
        }

        /// <summary>
        /// Gets the notifications.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        public async Task<IEnumerable<ICloudNotificationItem>> GetAllNotificationsAsync()
        {
            // Unlike the count and first-item queries, this one does not pass the seen ids, so it
            // can include notifications already seen.
            return await CloudProvider.CurrentProvider.GetNotificationItemsAsync(this.itemsType, this.MaxNotificationsPeriod, this.MaxNotificationsCount);
        }

        /// <summary>
        /// Checks if a notification is new when compared to the saved notifications info.
        /// </summary>
        /// <param name="notificationId">The notification id to check.</param>
        /// <returns>True if the notification is new, otherwise false.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an API and as such has to be an instance method.")]
        public bool CheckIfNotificationIsNew(Guid notificationId)
        {
            // With no seen ids recorded, any id is reported as new.
            if (this.seenNotificationsIds == null || this.seenNotificationsIds.Count == 0)
            {
                return true;
            }

            if (this.seenNotificationsIds.Contains(notificationId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mark a cloud notification as seen.
        /// </summary>
        /// <param name="item">The notification to mark as seen.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        public void MarkNotificationAsSeen(ICloudNotificationItem item)
        {
            // Items with an empty id are never recorded, so they stay new and may be shown again.
            if (item.GetId() == Guid.Empty)
            {
                return;
            }

            this.seenNotificationsInfo.Add(new SeenNotificationInfo { NotificationId = item.GetId(), SeenAt = DateTime.Now });
            this.seenNotificationsIds.Add(item.GetId());
            // The whole list is rewritten on each call, and SaveSeenNotificationsInfo may remove
            // expired entries from it in place first.
            this.SaveSeenNotificationsInfo(this.seenNotificationsInfo);
        }

        private void ExecuteNotificationTask(TaskToExecute task, string args)
        {
            switch (task)
            {
                case TaskToExecute.None:
                    break;
                case TaskToExecute.MarketPlaceAppDetailsTask:
                    var marketplaceDetailTask = new MarketplaceDetailTask();
                    marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                    marketplaceDetailTask.ContentIdentifier = args;
                    marketplaceDetailTask.Show();
                    break;
                case TaskToExecute.WebBrowserTask:
                    var browserTask = new WebBrowserTask();
                    if (!args.Contains("://"))
                    {
                        args = string.Format("http://{0}/", args);
                    }

                    // The Uri constructor throws if the text is still not a valid absolute URI;
                    // nothing here catches it, so it reaches the caller of ShowNotificationAsync
                    // before the item is marked seen.
                    browserTask.Uri = new Uri(args, UriKind.Absolute);
                    browserTask.Show();
                    break;
                case TaskToExecute.NavigateInApp:
                    // Navigation happens only when the root visual is a PhoneApplicationFrame;
                    // otherwise this task does nothing.
                    var host = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (host != null)
                    {
                        host.Navigate(new Uri(args, UriKind.RelativeOrAbsolute));
                    }

                    break;
            }
        }

        private void FilterNotificationsInfo(List<SeenNotificationInfo> notificationData, DateTime removeNotificationsFromBefore)
        {
            // Example: with a period of 30 days, any entry whose SeenAt is more than 30 days
            // before now is removed from the list passed in.
            notificationData.RemoveAll(item => item.SeenAt < removeNotificationsFromBefore);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        private void SaveSeenNotificationsInfo(List<SeenNotificationInfo> notificationsInfo)
        {
            if (this.MaxNotificationsPeriod.HasValue)
            {
                // SeenAt is also recorded with DateTime.Now, so both sides of the comparison are
                // local times.
                DateTime removeNotificationsFromBefore = DateTime.Now - this.MaxNotificationsPeriod.Value;
                this.FilterNotificationsInfo(notificationsInfo, removeNotificationsFromBefore);
            }

            // Only IsolatedStorageException is swallowed; a serialization error still propagates
            // to the caller of MarkNotificationAsSeen.
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
                {
                    if (store.FileExists(SavedNotificationsFileName))
                    {
                        // Removing the old file first means the file holds only the list being
                        // written, with nothing left over from an earlier save.
                        store.DeleteFile(SavedNotificationsFileName);
                    }

                    using (var stream = store.OpenFile(SavedNotificationsFileName, System.IO.FileMode.Create))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(List<SeenNotificationInfo>));
                        using (XmlWriter writer = XmlWriter.Create(stream))
                        {
                            serializer.Serialize(writer, notificationsInfo);
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        private List<SeenNotificationInfo> GetSeenNotificationsInfo()
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
                {
                    if (store.FileExists(SavedNotificationsFileName))
                    {
                        using (var stream = store.OpenFile(SavedNotificationsFileName, System.IO.FileMode.Open))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(List<SeenNotificationInfo>));
                            // Any failure while opening or deserializing falls into the bare catch
                            // below, so a corrupt file is treated the same as a missing one.
                            return (List<SeenNotificationInfo>)serializer.Deserialize(stream);
                        }
                    }
                }
            }
            catch
            {
            }

            // Reached when no file exists or reading it failed, so callers always receive a list
            // and never null.
            return new List<SeenNotificationInfo>();
        }
    }
}
