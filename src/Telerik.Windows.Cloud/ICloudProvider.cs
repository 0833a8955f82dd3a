/*
 * Asynchronous contract for a cloud backend that adds account, data, settings, file, diagnostics,
 * feedback and notification operations to the read-only session state of ICloudProviderInfo. Most
 * operations report their outcome as a bool or a result enum in the returned task. Creating an
 * item can return either a bool (CreateDataItemAsync) or the new item's Guid (CreateItemAsync).
 * Queries over item collections take a Type, so one provider can serve several item classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Telerik.Windows.Cloud
{
    public interface ICloudProvider : ICloudProviderInfo
    {
        Task<bool> CheckForExistingUser(string username);
        Task<bool> CheckForExistingEmail(string email);
        /// <summary>
        /// The password login and the three token-based logins all report their outcome through the
        /// same LoginResult enum.
        /// </summary>
        Task<LoginResult> LoginAsync(string username, string password);
        Task<LoginResult> LoginWithFacebook(string token);
        Task<LoginResult> LoginWithGoogle(string token);
        Task<LoginResult> LoginWithLiveId(string token);

        Task<bool> LogoutAsync();

        Task<bool> ResetPasswordForUserByEmailAsync(string email);

        Task<bool> ChangePasswordAsync(string oldPassword, string newPassword);

        Task<RegistrationResult> CreateNewUserAsync(ICloudUser newUser);
        Task<bool> UpdateExistingUserAsync(ICloudUser user);
        

        Task<IEnumerable<ICloudDataItem>> GetItemsByTypeAsync(Type itemsType);
        Task<bool> CreateDataItemAsync(ICloudDataItem dataItem);
        Task<Guid> CreateItemAsync(ICloudDataItem dataItem);
        Task<bool> UpdateDataItemAsync(ICloudDataItem dataItem);
        Task<bool> DeleteDataItemAsync(ICloudDataItem dataItem);
        Task<bool> DeleteDataItemsAsync(IEnumerable<ICloudDataItem> dataItems);


        /// <summary>
        /// LoadCurrentSettingsAsync takes no argument, unlike LoadSettings, which is given the
        /// settings instance directly and runs synchronously.
        /// </summary>
        Task LoadCurrentSettingsAsync();
        void LoadSettings(ICloudSettings settings);
        Task<bool> SaveSettingsAsync(ICloudSettings settings);


        /// <summary>
        /// UploadFileAsync returns a Guid. DeleteFileAsync and GetFileDownloadUrl identify a file
        /// by Guid, and GetFileDownloadUrl returns its URL string synchronously.
        /// </summary>
        Task<Guid> UploadFileAsync(string fileName, Stream fileStream);
        Task<bool> DeleteFileAsync(Guid itemId);
        string GetFileDownloadUrl(Guid fileId);

        Task<bool> SendDiagnosticsInfoToCloudAsync(int hashCode, string diagnosticsInfo);

        Task<bool> SendFeedbackAsync(ICloudFeedbackItem item);
        Task<bool> DeleteFeedbackItemsAsync(System.Collections.IEnumerable items);
        Task<System.Collections.IEnumerable> GetFeedbackItemsAsync(Type itemsType, bool getOnlyNewItems);
        Task<int> GetNewFeedbackMessagesCount(Type itemsType);

        /// <summary>
        /// The nullable TimeSpan and int parameters let callers omit a period limit or a count
        /// limit. The Guid list passes the notifications already seen.
        /// </summary>
        Task<ICloudNotificationItem> GetFirstNotification(Type itemsType, List<Guid> seenNotifications, TimeSpan? maxNotificationsPeriod);
        Task<IEnumerable<ICloudNotificationItem>> GetNotificationItemsAsync(Type itemsType, TimeSpan? maxNotificationsPeriod, int? maxNotificationsCount);
        Task<int> GetNewNotificationItemsCountAsync(Type itemsType, List<Guid> seenNotifications, TimeSpan? maxNotificationsPeriod, int? maxNotificationsCount);
    }
}
