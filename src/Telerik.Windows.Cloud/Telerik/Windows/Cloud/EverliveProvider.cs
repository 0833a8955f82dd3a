/*
 * Implements the cloud provider on top of an EverliveApp built in the constructor; each operation
 * builds a request through app.WorkWith() and awaits it. CurrentUser and CurrentSettings are the
 * shared state: a login sets the user and then loads that user's settings, and logout clears the
 * user and reloads settings without one. ChangePasswordAsync and SaveSettingsAsync throw
 * InvalidOperationException when no user is logged in, so a login must come first. Writes that
 * report a bool mostly read Success from TryExecuteAsync, while queries and the id-returning calls
 * use ExecuteAsync and let failures reach the caller. Feedback and notification queries share the
 * FeedbackQuery and Equal helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Model.Base;
using SyriLin.Sdk.Core.Model.Interfaces;
using SyriLin.Sdk.Core.Query.Definition.Filtering;
using SyriLin.Sdk.Core.Query.Definition.Sorting;
using SyriLin.Sdk.Core.Result;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Defines the provider for the Everlive backend; every call goes through the SDK's <see cref="EverliveApp"/>.
    /// </summary>
    internal class EverliveProvider : ICloudProvider, ICloudProviderInfo
    {
        /// <summary>
        /// Backend error codes: CreateNewUserAsync maps 201 to UserAlreadyExists, and LoginAsync
        /// maps 205 to WrongUsernameOrPassword.
        /// </summary>
        private const int UserAlreadyExistsCode = 201;
        private const int InvalidCredentialsCode = 205;

        private readonly EverliveApp app;

        /// <summary>
        /// settingsType may be null, and then LoadCurrentSettingsAsync leaves CurrentSettings null;
        /// picturesType is only kept in PicturesType here.
        /// </summary>
        public EverliveProvider(string apiKey, Type userType, Type settingsType, Type picturesType, bool useHttps)
        {
            this.app = new EverliveApp(new EverliveAppSettings { ApiKey = apiKey, UseHttps = useHttps });
            this.UserType = userType;
            this.SettingsType = settingsType;
            this.PicturesType = picturesType;
        }

        public Type UserType { get; set; }

        public Type SettingsType { get; set; }

        public Type PicturesType { get; set; }

        /// <summary>
        /// CurrentUser is set after a login fetches the user and is cleared by LogoutAsync, so this
        /// follows the login state.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return this.CurrentUser != null; }
        }

        public ICloudUser CurrentUser { get; private set; }

        public ICloudSettings CurrentSettings { get; private set; }

        public object NativeConnection
        {
            get { return this.app; }
        }

        /// <summary>
        /// Any() is true when at least one user of UserType has that name, as in
        /// CheckForExistingEmail; request failures are not caught and reach the caller.
        /// </summary>
        public async Task<bool> CheckForExistingUser(string username)
        {
            return (await this.app.WorkWith().Users(this.UserType).GetAll().Where(Equal("Username", username)).ExecuteAsync()).Any();
        }

        public async Task<bool> CheckForExistingEmail(string email)
        {
            return (await this.app.WorkWith().Users(this.UserType).GetAll().Where(Equal("Email", email)).ExecuteAsync()).Any();
        }

        /// <summary>
        /// Only builds the request; the private LoginAsync executes it, fetches the user and loads
        /// settings.
        /// </summary>
        public Task<LoginResult> LoginAsync(string username, string password)
        {
            return this.LoginAsync(this.app.WorkWith().Authentication().Login(username, password));
        }

        public Task<LoginResult> LoginWithFacebook(string token)
        {
            return this.LoginAsync(this.app.WorkWith().Authentication().LoginWithProvider("Facebook", token));
        }

        public Task<LoginResult> LoginWithGoogle(string token)
        {
            return this.LoginAsync(this.app.WorkWith().Authentication().LoginWithProvider("Google", token));
        }

        public Task<LoginResult> LoginWithLiveId(string token)
        {
            return this.LoginAsync(this.app.WorkWith().Authentication().LoginWithProvider("LiveID", token));
        }

        /// <summary>
        /// CurrentUser is cleared only after the server logout completes; settings then reload
        /// without a user, giving a fresh SettingsType instance or null. Any exception gives false.
        /// </summary>
        public async Task<bool> LogoutAsync()
        {
            try
            {
                await this.app.WorkWith().Authentication().Logout().ExecuteAsync();
                this.CurrentUser = null;
                await this.LoadCurrentSettingsAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> ResetPasswordForUserByEmailAsync(string email)
        {
            return (await this.app.WorkWith().Users(this.UserType).ResetPassword(email).TryExecuteAsync()).Success;
        }

        /// <summary>
        /// Requires a logged-in user, whose Username is sent with the old and new password.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            if (this.CurrentUser == null)
            {
                throw new InvalidOperationException("There is no currently logged user whose password can be changed.");
            }

            return (await this.app.WorkWith().Users(this.UserType).ChangePassword(this.CurrentUser.Username, oldPassword, newPassword).TryExecuteAsync()).Success;
        }

        /// <summary>
        /// The user's runtime type picks the users collection, not UserType.
        /// </summary>
        public async Task<RegistrationResult> CreateNewUserAsync(ICloudUser newUser)
        {
            var result = await this.app.WorkWith().Users(newUser.GetType()).Create(newUser).TryExecuteAsync();
            if (result.Success)
            {
                return RegistrationResult.Success;
            }

            // Code 201 gives UserAlreadyExists, code 0 UnknownFailure, and any other code, such as
            // 205, ServerError.
            return result.Error.Code == UserAlreadyExistsCode ? RegistrationResult.UserAlreadyExists
                : result.Error.Code == 0 ? RegistrationResult.UnknownFailure : RegistrationResult.ServerError;
        }

        /// <summary>
        /// The cast to IDataItem throws InvalidCastException for a user type that does not
        /// implement it; UpdateDataItemAsync casts the same way.
        /// </summary>
        public async Task<bool> UpdateExistingUserAsync(ICloudUser user)
        {
            return (await this.app.WorkWith().Users(user.GetType()).Update((IDataItem)user).TryExecuteAsync()).Success;
        }

        /// <summary>
        /// ToList forces the lazy Cast here, so an item that is not an ICloudDataItem throws inside
        /// this method.
        /// </summary>
        public async Task<IEnumerable<ICloudDataItem>> GetItemsByTypeAsync(Type itemsType)
        {
            return (await this.app.WorkWith().Data(itemsType).GetAll().ExecuteAsync()).Cast<ICloudDataItem>().ToList();
        }

        /// <summary>
        /// Gets the items of type T that match the filter; a null filter gets all of them.
        /// </summary>
        public async Task<IEnumerable<T>> GetItemsAsync<T>(Expression<Func<T, bool>> filter) where T : IDataItem
        {
            // Nothing is sent until ExecuteAsync; the filter is added only when given.
            var query = this.app.WorkWith().Data<T>().GetAll();
            return await (filter == null ? query : query.Where(filter)).ExecuteAsync();
        }

        public async Task<bool> CreateDataItemAsync(ICloudDataItem dataItem)
        {
            return (await this.app.WorkWith().Data(dataItem.GetType()).Create(dataItem).TryExecuteAsync()).Success;
        }

        /// <summary>
        /// Unlike CreateDataItemAsync, returns the new item's Id and lets a failed request throw
        /// instead of returning false.
        /// </summary>
        public async Task<Guid> CreateItemAsync(ICloudDataItem dataItem)
        {
            return (await this.app.WorkWith().Data(dataItem.GetType()).Create(dataItem).ExecuteAsync()).Id;
        }

        public async Task<bool> UpdateDataItemAsync(ICloudDataItem dataItem)
        {
            return (await this.app.WorkWith().Data(dataItem.GetType()).Update((IDataItem)dataItem).TryExecuteAsync()).Success;
        }

        public async Task<bool> DeleteDataItemAsync(ICloudDataItem dataItem)
        {
            var result = await this.app.WorkWith().Data(dataItem.GetType()).Delete(dataItem.GetId()).TryExecuteAsync();
            // A Value of 0 gives false even when the request itself succeeded.
            return result.Success && result.Value > 0;
        }

        public async Task<bool> DeleteDataItemsAsync(IEnumerable<ICloudDataItem> dataItems)
        {
            // Like the Azure provider: one at a time, stopping at the first failure.
            foreach (var dataItem in dataItems)
            {
                // Items deleted before a failure stay deleted; an empty sequence returns true.
                if (!await this.DeleteDataItemAsync(dataItem))
                {
                    return false;
                }
            }

            return true;
        }

        public async Task LoadCurrentSettingsAsync()
        {
            // Stored settings are looked up only when there is both a user and a SettingsType.
            if (this.CurrentUser != null && this.SettingsType != null)
            {
                // The backend stamps CreatedBy with the user who saved the settings.
                var items = await this.app.WorkWith().Data(this.SettingsType).GetAll().Where(Equal("CreatedBy", this.CurrentUser.GetId())).ExecuteAsync();
                // The first match wins; an item that is not ICloudSettings falls through to a new
                // instance.
                var settings = items.FirstOrDefault() as ICloudSettings;
                if (settings != null)
                {
                    this.CurrentSettings = settings;
                    return;
                }
            }

            // Activator needs a public parameterless constructor on SettingsType; a type not
            // implementing ICloudSettings gives null through the as cast.
            this.CurrentSettings = this.SettingsType == null ? null : Activator.CreateInstance(this.SettingsType) as ICloudSettings;
        }

        /// <summary>
        /// Replaces CurrentSettings locally, with no request.
        /// </summary>
        public void LoadSettings(ICloudSettings settings)
        {
            this.CurrentSettings = settings;
        }

        public async Task<bool> SaveSettingsAsync(ICloudSettings settings)
        {
            if (this.CurrentUser == null)
            {
                throw new InvalidOperationException("There is no currently logged user that can have the provided settings associated with.");
            }

            // Settings never stored have no CreatedBy yet; creating them fills it.
            bool result = settings.CreatedBy == Guid.Empty ? await this.CreateDataItemAsync(settings) : await this.UpdateDataItemAsync(settings);
            // CurrentSettings changes only when the server accepted the create or update.
            if (result)
            {
                this.CurrentSettings = settings;
            }

            return result;
        }

        /// <summary>
        /// Every upload is sent as application/octet-stream whatever the file name; the returned Id
        /// is what GetFileDownloadUrl and DeleteFileAsync take.
        /// </summary>
        public async Task<Guid> UploadFileAsync(string fileName, Stream fileStream)
        {
            return (await this.app.WorkWith().Files().Upload(fileName, "application/octet-stream", fileStream).ExecuteAsync()).Id;
        }

        public async Task<bool> DeleteFileAsync(Guid itemId)
        {
            return (await this.app.WorkWith().Files().Delete(itemId).TryExecuteAsync()).Success;
        }

        /// <summary>
        /// Returns synchronously from the SDK, with no awaited request.
        /// </summary>
        public string GetFileDownloadUrl(Guid fileId)
        {
            return this.app.WorkWith().Files().GetDownloadUrl(fileId);
        }

        /// <summary>
        /// Wrapped in a DiagnosticsInfo record and created like any other data item.
        /// </summary>
        public Task<bool> SendDiagnosticsInfoToCloudAsync(int hashCode, string diagnosticsInfo)
        {
            return this.CreateDataItemAsync(new DiagnosticsInfo { HashCode = hashCode, Info = diagnosticsInfo });
        }

        public Task<bool> SendFeedbackAsync(ICloudFeedbackItem item)
        {
            // Only an unset date (default DateTime) is replaced with the current UTC time; the
            // caller's item itself is changed.
            if (item.CreationDate == default(DateTime))
            {
                item.CreationDate = DateTime.UtcNow;
            }

            return this.CreateDataItemAsync(item);
        }

        /// <summary>
        /// Feedback is kept for the other side of the conversation: deleting only flags the items as deleted.
        /// </summary>
        public async Task<bool> DeleteFeedbackItemsAsync(IEnumerable items)
        {
            // Each element is cast to ICloudFeedbackItem, so any other object throws; the flag is
            // set on the local item before its update, so items up to a failed update stay flagged
            // locally.
            foreach (ICloudFeedbackItem item in items)
            {
                item.IsDeleted = true;
                if (!await this.UpdateDataItemAsync(item))
                {
                    return false;
                }
            }

            return true;
        }

        public async Task<IEnumerable> GetFeedbackItemsAsync(Type itemsType, bool getOnlyNewItems)
        {
            // Limited to the current user's items that are not flagged deleted.
            var query = this.FeedbackQuery(itemsType);
            if (getOnlyNewItems)
            {
                query = query.Where(Equal("IsNew", true));
            }

            // Sorted by CreationDate ascending, oldest first, and materialized.
            return (await query.Sort("CreationDate", SortDirection.Ascending).ExecuteAsync()).ToList();
        }

        /// <summary>
        /// Counts the new messages that the developer sent to the current user.
        /// </summary>
        public async Task<int> GetNewFeedbackMessagesCount(Type itemsType)
        {
            // All matching items are fetched and counted on the client.
            return (await this.FeedbackQuery(itemsType).Where(Equal("IsNew", true)).Where(Equal("IsSentByDeveloper", true)).ExecuteAsync()).Count();
        }

        public async Task<ICloudNotificationItem> GetFirstNotification(Type itemsType, List<Guid> seenNotifications, TimeSpan? maxNotificationsPeriod)
        {
            var items = await this.GetNotificationItemsAsync(itemsType, maxNotificationsPeriod, null);
            // Items come newest first, so this is the newest unseen one, or null; a null seen list
            // treats every item as unseen. No count limit is passed.
            return items.FirstOrDefault(item => seenNotifications == null || !seenNotifications.Contains(item.GetId()));
        }

        /// <summary>
        /// Gets the active notifications, newest first, created within the period and at most the given count.
        /// </summary>
        public async Task<IEnumerable<ICloudNotificationItem>> GetNotificationItemsAsync(Type itemsType, TimeSpan? maxNotificationsPeriod, int? maxNotificationsCount)
        {
            var query = this.app.WorkWith().Data(itemsType).GetAll().Where(Equal("IsActive", true)).Sort("CreatedAt", SortDirection.Descending);
            if (maxNotificationsPeriod.HasValue)
            {
                // Keeps items whose CreatedAt is at or after UtcNow minus the period: with 7 days,
                // only those from the last 7 days remain.
                query = query.Where(new ValueCondition("CreatedAt", ValueConditionOperator.GreaterThanOrEqualTo, DateTime.UtcNow - maxNotificationsPeriod.Value));
            }

            if (maxNotificationsCount.HasValue)
            {
                // Take follows the descending sort, so the newest N are kept.
                query = query.Take(maxNotificationsCount.Value);
            }

            return (await query.ExecuteAsync()).Cast<ICloudNotificationItem>().ToList();
        }

        public async Task<int> GetNewNotificationItemsCountAsync(Type itemsType, List<Guid> seenNotifications, TimeSpan? maxNotificationsPeriod, int? maxNotificationsCount)
        {
            var items = await this.GetNotificationItemsAsync(itemsType, maxNotificationsPeriod, maxNotificationsCount);
            // Seen items are excluded after the count limit: with a limit of 5 and 2 of those 5
            // seen, the result is 3 even if older unseen items exist.
            return items.Count(item => seenNotifications == null || !seenNotifications.Contains(item.GetId()));
        }

        /// <summary>
        /// Executes the login, then fetches the user with GetMe and loads their settings; a throw
        /// at any of these steps becomes a failure result instead.
        /// </summary>
        private async Task<LoginResult> LoginAsync(SyriLin.Sdk.Core.Handlers.Common.Request<string> login)
        {
            try
            {
                await login.ExecuteAsync();
                // A UserType that does not implement ICloudUser makes this cast throw, which ends
                // as UnknownFailure.
                this.CurrentUser = (ICloudUser)await this.app.WorkWith().Users(this.UserType).GetMe().ExecuteAsync();
                await this.LoadCurrentSettingsAsync();
                return LoginResult.Success;
            }
            catch (EverliveException e)
            {
                // Code 205 means bad credentials; any other backend code is reported as a server
                // error.
                return e.Code == InvalidCredentialsCode ? LoginResult.WrongUsernameOrPassword : LoginResult.ServerError;
            }
            catch (Exception)
            {
                return LoginResult.UnknownFailure;
            }
        }

        private SyriLin.Sdk.Core.Query.QueryRequest<object> FeedbackQuery(Type itemsType)
        {
            var userId = this.CurrentUser == null ? Guid.Empty : this.CurrentUser.GetId();
            return this.app.WorkWith().Data(itemsType).GetAll().Where(Equal("UserId", userId)).Where(Equal("IsDeleted", false));
        }

        /// <summary>
        /// Shorthand for an equality ValueCondition on a backend field name, used by the equality
        /// filters in this class.
        /// </summary>
        private static Condition Equal(string field, object value)
        {
            return new ValueCondition(field, ValueConditionOperator.EqualTo, value);
        }

        /// <summary>
        /// The record that diagnostics reports are stored as.
        /// </summary>
        private class DiagnosticsInfo : EverliveDataItem
        {
            public int HashCode { get; set; }

            public string Info { get; set; }
        }
    }
}
