using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Cloud;
using Microsoft.WindowsAzure.MobileServices;

namespace Telerik.Windows.Cloud.Azure
{
    /// <summary>
    /// Defines the provider for the Azure backend.
    /// </summary>
    internal class AzureProvider : ICloudProvider, ICloudProviderInfo
    {
        /// <summary>
        /// The native connection object.
        /// </summary>
        private MobileServiceClient connection;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureProvider"/> class.
        /// </summary>
        /// <param name="appUri">The address of the mobile service.</param>
        /// <param name="apiKey">The application key of the mobile service.</param>
        /// <param name="userType">The type which will be used as user.</param>
        /// <param name="settingsType">The type which will be used as a settings object.</param>
        /// <param name="picturesType">The type which will be used as a picture item.</param>
        public AzureProvider(string appUri, string apiKey, Type userType = null, Type settingsType = null, Type picturesType = null)
        {
            // The client is created once per provider and is shared by every table call and by
            // NativeConnection.
            this.connection = new MobileServiceClient(appUri, apiKey);
            // When no type is given, the built-in Azure types are used. Those types also decide
            // the default table names.
            this.UserType = userType ?? typeof(AzureUser);
            this.SettingsType = settingsType ?? typeof(AzureSettings);
            this.PicturesType = picturesType ?? typeof(AzurePicture);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureProvider"/> class.
        /// </summary>
        /// <param name="providerSettings">The provider settings.</param>
        public AzureProvider(AzureProviderSettings providerSettings)
            : this(providerSettings.ServiceUri, providerSettings.ApiKey, providerSettings.UserType, providerSettings.SettingsType, providerSettings.PicturesType)
        {
        }
        #endregion

        #region ICloudProvider Implementation

        /// <summary>
        /// Gets or sets the type of the user.
        /// </summary>
        /// <value>
        /// The type of the user.
        /// </value>
        public Type UserType { get; set; }

        /// <summary>
        /// Gets or sets the type of the settings.
        /// </summary>
        /// <value>
        /// The type of the settings.
        /// </value>
        public Type SettingsType { get; set; }

        /// <summary>
        /// Gets or sets the type of the pictures.
        /// </summary>
        /// <value>
        /// The type of the pictures.
        /// </value>
        public Type PicturesType { get; set; }

        /// <summary>
        /// Checks for an existing user.
        /// </summary>
        /// <param name="username">The username to look for.</param>
        /// <returns>
        /// A boolean task which signalizes the method operation.
        /// </returns>
        public Task<bool> CheckForExistingUser(string username)
        {
            // This method is not async, so the exception is thrown to the caller directly rather
            // than through a faulted task.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks for an existing email in the account database.
        /// </summary>
        /// <param name="email">The email to look for.</param>
        /// <returns>
        /// A boolean task which signalizes the method operation.
        /// </returns>
        public Task<bool> CheckForExistingEmail(string email)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Logins the user using their token from Facebook.
        /// </summary>
        /// <param name="token">The access token which was provided after login in Facebook.</param>
        /// <returns>
        /// A task of LoginResult with the operation result.
        /// </returns>
        public Task<LoginResult> LoginWithFacebook(string token)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Logins the user using their token from Google.
        /// </summary>
        /// <param name="token">The access token which was provided after login in Google.</param>
        /// <returns>
        /// A task of LoginResult with the operation result.
        /// </returns>
        public Task<LoginResult> LoginWithGoogle(string token)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Logins the user using their token from LiveID.
        /// </summary>
        /// <param name="token">The access token which was provided after login in LiveID.</param>
        /// <returns>
        /// A task of LoginResult with the operation result.
        /// </returns>
        public Task<LoginResult> LoginWithLiveId(string token)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Logins the user through the Facebook authentication of the mobile service.
        /// </summary>
        /// <param name="username">The username; not used.</param>
        /// <param name="password">The password; not used.</param>
        /// <returns>
        /// A task of LoginResult with the operation result.
        /// </returns>
        public async Task<LoginResult> LoginAsync(string username, string password)
        {
            try
            {
                // The username and password are not used. Sign-in always goes through the mobile
                // service's Facebook flow.
                var response = await this.connection.LoginAsync(MobileServiceAuthenticationProvider.Facebook);

                // CurrentUser is set only after the service returns a user, so a failed sign-in
                // leaves the previous user in place.
                this.CurrentUser = new AzureUser(response);
                return LoginResult.Succeeded;
            }
            catch (Exception ex)
            {
                // Every exception, including a cancelled sign-in, is reported as Failed.
                return LoginResult.Failed;
            }
        }

        /// <summary>
        /// Logs out the currently logged user.
        /// </summary>
        public async Task<bool> LogoutAsync()
        {
            try
            {
                // Any exception from sign-out or the settings reset makes this method return false
                // instead of propagating.
                this.connection.Logout();
                this.CurrentUser = null;
                // CurrentUser is cleared first, so this call skips the server query and resets
                // CurrentSettings to a fresh default instance. Reordering these steps would reload
                // the old user's settings.
                await this.LoadCurrentSettingsAsync();

                return true;
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Resets user's password.
        /// </summary>
        /// <param name="email">The email for the user whose password needs to be reset.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public Task<bool> ResetPasswordForUserByEmailAsync(string email)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Changes the password for the current user.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public Task<bool> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a new user into the database.
        /// </summary>
        /// <param name="newUser">The user to create.</param>
        /// <returns>
        /// A task with the registration result.
        /// </returns>
        public Task<RegistrationResult> CreateNewUserAsync(ICloudUser newUser)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Updates the existing user data with the specified values.
        /// </summary>
        /// <param name="user">The user whose data needs to be updated.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public Task<bool> UpdateExistingUserAsync(ICloudUser user)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the items by their type.
        /// </summary>
        /// <param name="itemsType">The type of the items.</param>
        /// <returns>
        /// An IEnumerable task filled with the items of the specified type.
        /// </returns>
        public async Task<IEnumerable<ICloudDataItem>> GetItemsByTypeAsync(Type itemsType)
        {
            // A null query reads the table with no filter, so the result holds whatever rows the
            // service returns for it. The table is named after itemsType.
            var result = await this.connection.GetTable(this.GetTableNameFromType(itemsType)).ReadAsync(null);
            // The response is first read as plain objects. Each one is then re-serialized into the
            // requested type on its own.
            var items = JsonConvert.DeserializeObject(result.ToString(), typeof(IEnumerable<object>)) as IEnumerable<object>;

            List<AzureItem> resultItems = new List<AzureItem>();
            foreach (var item in items)
            {
                // The "as" cast adds a null entry when itemsType does not derive from AzureItem.
                // The list keeps the same count and order as the response.
                resultItems.Add(JsonConvert.DeserializeObject(item.ToString(), itemsType) as AzureItem);
            }

            return resultItems;
        }

        /// <summary>
        /// Creates the data item asynchronous.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public async Task<bool> CreateDataItemAsync(ICloudDataItem dataItem)
        {
            // The untyped table API takes a JObject. The item is therefore round-tripped through
            // JSON, which is why its Json.NET attributes control the field names sent.
            var serialized = JsonConvert.SerializeObject(dataItem);
            var convertedObject = Newtonsoft.Json.Linq.JObject.Parse(serialized);

            JToken result = null;
            try
            {
                // The table is picked from the runtime type of the item, not from the declared
                // interface type.
                result = await this.connection.GetTable(this.GetTableNameFromType(dataItem.GetType())).InsertAsync(convertedObject);
            }
            catch (Exception ex)
            {
                return false;
            }

            // Success requires both that no exception was thrown and that the service returned a
            // body.
            return result != null;
        }

        /// <summary>
        /// Creates the item asynchronous.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <returns>
        /// A Guid of the newly created item.
        /// </returns>
        public Task<Guid> CreateItemAsync(ICloudDataItem dataItem)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Updates the data item asynchronous.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public async Task<bool> UpdateDataItemAsync(ICloudDataItem dataItem)
        {
            var serialized = JsonConvert.SerializeObject(dataItem);
            var convertedObject = Newtonsoft.Json.Linq.JObject.Parse(serialized);

            JToken result = null;
            try
            {
                // Which record is updated depends on the id carried in the serialized item.
                result = await this.connection.GetTable(this.GetTableNameFromType(dataItem.GetType())).UpdateAsync(convertedObject);
            }
            catch (Exception ex)
            {
                return false;
            }

            return result != null;
        }

        /// <summary>
        /// Deletes the data item from database asynchronous.
        /// </summary>
        /// <param name="dataItem">The item that needs to be deleted.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public async Task<bool> DeleteDataItemAsync(ICloudDataItem dataItem)
        {
            var serialized = JsonConvert.SerializeObject(dataItem);
            var convertedObject = Newtonsoft.Json.Linq.JObject.Parse(serialized);

            JToken result = null;
            try
            {
                // The serialized item is sent whole; its id tells the service which record to
                // remove.
                result = await this.connection.GetTable(this.GetTableNameFromType(dataItem.GetType())).DeleteAsync(convertedObject);
            }
            catch (Exception ex)
            {
                return false;
            }

            return result != null;
        }

        /// <summary>
        /// Deletes the data items from database asynchronous.
        /// </summary>
        /// <param name="dataItems">The items that needs to be deleted.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public async Task<bool> DeleteDataItemsAsync(IEnumerable<ICloudDataItem> dataItems)
        {
            // Items are deleted one at a time, in order, and the loop stops at the first failure.
            // Items deleted before that point stay deleted, and an empty sequence returns true.
            foreach (var dataItem in dataItems)
            {
                if (!await this.DeleteDataItemAsync(dataItem))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the current settings asynchronous.
        /// </summary>
        public async Task LoadCurrentSettingsAsync()
        {
            if (this.CurrentUser != null)
            {
                var settingsType = this.SettingsType;
                var tableName = this.GetTableNameFromType(settingsType);
                var nativeId = (CurrentUser as AzureUser).NativeId;
                // The id is placed inside a quoted OData string literal, so each single quote is
                // doubled to keep the literal closed. For example, O'Neil becomes O''Neil.
                var escapedId = nativeId == null ? null : nativeId.Replace("'", "''");
                // This reads only the settings records whose createdBy matches the signed-in
                // user's native id. The space before the quote is absent, so the filter text is
                // passed exactly as formatted here.
                var result = await this.connection.GetTable(tableName).ReadAsync(string.Format("$filter=(createdBy eq'{0}')", escapedId));

                var items = JsonConvert.DeserializeObject(result.ToString(), typeof(IEnumerable<object>)) as IEnumerable<object>;
                // Only the first matching record is used. Any other settings records for the same
                // user are ignored.
                var firstItem = items.FirstOrDefault();
                if (firstItem != null)
                {
                    // The JSON is bound to the configured SettingsType. The "as" cast yields null
                    // when that type does not derive from AzureSettings.
                    this.CurrentSettings = JsonConvert.DeserializeObject(firstItem.ToString(), settingsType) as AzureSettings;
                    return;
                }
            }

            // This runs when nobody is signed in or no record matched. SettingsType needs a public
            // parameterless constructor, and the result is null unless the type derives from
            // AzureSettings.
            this.CurrentSettings = Activator.CreateInstance(this.SettingsType) as AzureSettings;
        }

        /// <summary>
        /// Loads the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void LoadSettings(ICloudSettings settings)
        {
            // There is no server call here. A value that is not AzureSettings, or a null argument,
            // sets CurrentSettings to null.
            this.CurrentSettings = settings as AzureSettings;
        }

        /// <summary>
        /// Saves the settings asynchronous.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// A bool telling if settings are saved successfully.
        /// </returns>
        public async Task<bool> SaveSettingsAsync(ICloudSettings settings)
        {
            // Saving without a signed-in user throws rather than returning false.
            if (this.CurrentUser == null)
            {
                throw new InvalidOperationException("There is no currently logged user that can have the provided settings associated with.");
            }

            bool result = false;
            // An empty CreatedBy marks settings that were never stored, so they are inserted. Any
            // other value leads to an update of the existing record.
            if (settings.CreatedBy == Guid.Empty)
            {
                result = await this.CreateDataItemAsync(settings);
            }
            else
            {
                result = await this.UpdateDataItemAsync(settings);
            }

            if (result)
            {
                // CurrentSettings changes only after a successful save. Settings that are not
                // AzureSettings make it null.
                this.CurrentSettings = settings as AzureSettings;
            }

            return result;
        }

        /// <summary>
        /// Uploads the file asynchronous.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileStream">The file stream.</param>
        /// <returns>
        /// Guid of the newly inserted file.
        /// </returns>
        public Task<Guid> UploadFileAsync(string fileName, Stream fileStream)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes the file asynchronous.
        /// </summary>
        /// <param name="itemId">The Guid of the file that needs to be deleted.</param>
        /// <returns>
        /// A boolean value signalizing the success of the operation.
        /// </returns>
        public Task<bool> DeleteFileAsync(Guid itemId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the file download URL.
        /// </summary>
        /// <param name="fileId">The Guid of the file download link that needs to be found.</param>
        /// <returns>
        /// A string corresponding to the files download URL.
        /// </returns>
        public string GetFileDownloadUrl(Guid fileId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends the info to the cloud, sent from the AppDiagnosticsService.
        /// </summary>
        /// <param name="hashCode">The hash code.</param>
        /// <param name="diagnosticsInfo">The diagnostic info.</param>
        /// <returns>
        /// A boolean that shows whether the diagnostics were written successfully in the cloud.
        /// </returns>
        public Task<bool> SendDiagnosticsInfoToCloudAsync(int hashCode, string diagnosticsInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends a feedback item.
        /// </summary>
        /// <param name="item">An item which contains the feedback.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public Task<bool> SendFeedbackAsync(ICloudFeedbackItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes the feedback items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns>
        /// A boolean task which signalizes the operation.
        /// </returns>
        public Task<bool> DeleteFeedbackItemsAsync(System.Collections.IEnumerable items)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the feedback items.
        /// </summary>
        /// <param name="itemsType">Type of the items.</param>
        /// <param name="getOnlyNewItems">If true, only new feedback items will be returned.</param>
        /// <returns>
        /// An IEnumerable task of type corresponding to the given type.
        /// </returns>
        public Task<System.Collections.IEnumerable> GetFeedbackItemsAsync(Type itemsType, bool getOnlyNewItems)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the new feedback messages count.
        /// </summary>
        /// <param name="itemsType">Type of the items.</param>
        /// <returns>
        /// An integer representing the count of the new feedback items.
        /// </returns>
        public Task<int> GetNewFeedbackMessagesCount(Type itemsType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the new notification item - the first unread one ordered by date in descending order.
        /// </summary>
        /// <param name="itemsType">Type of the items.</param>
        /// <param name="seenNotifications">The notifications which have been seen.</param>
        /// <param name="maxNotificationsPeriod">The period in which to search.</param>
        /// <returns>
        /// A notification item.
        /// </returns>
        public Task<ICloudNotificationItem> GetFirstNotification(Type itemsType, List<Guid> seenNotifications, TimeSpan? maxNotificationsPeriod)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the notification items.
        /// </summary>
        /// <param name="itemsType">Type of the items.</param>
        /// <param name="maxNotificationsPeriod">The maximum notifications period.</param>
        /// <param name="maxNotificationsCount">The maximum notifications count.</param>
        /// <returns>
        /// A notification item enumerator.
        /// </returns>
        public Task<IEnumerable<ICloudNotificationItem>> GetNotificationItemsAsync(Type itemsType, TimeSpan? maxNotificationsPeriod = null, int? maxNotificationsCount = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the new notification items count asynchronously.
        /// </summary>
        /// <param name="itemsType">Type of the items.</param>
        /// <param name="seenNotifications">The seen notifications.</param>
        /// <param name="maxNotificationsPeriod">The maximum notifications period.</param>
        /// <param name="maxNotificationsCount">The maximum notifications count.</param>
        /// <returns>
        /// An integer representing the count of the new notification items.
        /// </returns>
        public Task<int> GetNewNotificationItemsCountAsync(Type itemsType, List<Guid> seenNotifications, TimeSpan? maxNotificationsPeriod = null, int? maxNotificationsCount = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Indicates if the provider has currently logged user.
        /// </summary>
        /// <value>
        ///   <c>true</c> if a user is logged in; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoggedIn
        {
            get
            {
                // Login state follows CurrentUser only. It is set by LoginAsync and cleared by
                // LogoutAsync.
                return this.CurrentUser != null;
            }
        }

        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>
        /// The current user.
        /// </value>
        public ICloudUser CurrentUser { get; private set; }

        /// <summary>
        /// Gets the current settings.
        /// </summary>
        /// <value>
        /// The current settings.
        /// </value>
        public ICloudSettings CurrentSettings { get; private set; }

        /// <summary>
        /// Gets the native cloud provider.
        /// </summary>
        /// <value>
        /// The native cloud provider.
        /// </value>
        public object NativeConnection
        {
            get
            {
                // This exposes the same client the provider uses, so sign-in or sign-out done
                // through it does not update CurrentUser.
                return this.connection;
            }
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// Gets the name of the table from type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Table name.</returns>
        private string GetTableNameFromType(Type type)
        {
            // Only the short type name is used, without the namespace. Renaming a class therefore
            // changes its table, and two types with the same name in different namespaces share
            // one table.
            return type.Name;
        }
        #endregion
    }
}
