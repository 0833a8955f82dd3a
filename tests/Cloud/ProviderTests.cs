/*
 * Drives the cloud provider API against the local backend. It covers Everlive and Azure
 * initialization, account registration and login, per-user settings, generic data item
 * create/read/update/delete and filtered queries, file upload and download, and the diagnostics,
 * feedback and notification queries. Each test first re-initializes CloudProvider and then works
 * through the returned ICloudProvider. The Azure tests also pin down which calls that provider
 * supports and which ones throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using SyriLin.Sdk.Core;
using Telerik.Windows.Cloud;
using Telerik.Windows.Cloud.Azure;
using Xunit;

namespace Tests.Cloud
{
    [Collection("CloudLibrary")]
    public class ProviderTests
    {
        [Fact]
        public void InitCreatesTheProviderForItsSettings()
        {
            Backend.InitEverlive();
            Assert.False(CloudProvider.Current.IsLoggedIn);
            Assert.Equal(typeof(TestUser), CloudProvider.Current.UserType);
            Assert.IsType<EverliveApp>(CloudProvider.Current.NativeConnection);

            Backend.InitAzure();
            Assert.IsType<MobileServiceClient>(CloudProvider.Current.NativeConnection);
            Assert.Equal(typeof(AzureUser), CloudProvider.Current.UserType);
            Assert.Equal(typeof(AzurePicture), CloudProvider.Current.PicturesType);

            // Initializing with null clears the provider, and from then on reading Current throws
            // instead of returning null.
            CloudProvider.Init((ICloudProvider)null);
            Assert.Throws<CloudException>(() => CloudProvider.Current);
        }

        [Fact]
        public async Task EverliveAccountsRegisterLogInChangeAndResetPasswords()
        {
            var provider = Backend.InitEverlive();
            var user = new TestUser { Username = "ann", Password = "secret", Email = "ann@test.local", DisplayName = "Ann" };

            Assert.Equal(RegistrationResult.Success, await provider.CreateNewUserAsync(user));
            // Registration compares user names without regard to case, so the uppercase duplicate
            // is reported as an existing user.
            Assert.Equal(RegistrationResult.UserAlreadyExists, await provider.CreateNewUserAsync(new TestUser { Username = "ANN", Password = "x" }));
            Assert.True(await provider.CheckForExistingUser("ann"));
            Assert.False(await provider.CheckForExistingUser("bob"));
            Assert.True(await provider.CheckForExistingEmail("ann@test.local"));

            // A failed login leaves the provider logged out.
            Assert.Equal(LoginResult.WrongUsernameOrPassword, await provider.LoginAsync("ann", "wrong"));
            Assert.False(provider.IsLoggedIn);
            Assert.Equal(LoginResult.Success, await provider.LoginAsync("ann", "secret"));
            Assert.Equal("Ann", ((TestUser)provider.CurrentUser).DisplayName);
            // CreateNewUserAsync gave the passed object its Id, so the logged-in user's id matches
            // that object.
            Assert.Equal(user.Id, provider.CurrentUser.GetId());

            var me = (TestUser)provider.CurrentUser;
            me.DisplayName = "Ann B.";
            Assert.True(await provider.UpdateExistingUserAsync(me));
            // A wrong old password is refused and changes nothing, so the next call with the right
            // one still succeeds.
            Assert.False(await provider.ChangePasswordAsync("wrong", "new"));
            Assert.True(await provider.ChangePasswordAsync("secret", "new"));
            Assert.True(await provider.LogoutAsync());
            // Logout clears CurrentUser, so the next checks start from a logged-out state.
            Assert.Null(provider.CurrentUser);

            // After the change the old password fails, and the new login shows that the display
            // name update made earlier was persisted.
            Assert.Equal(LoginResult.WrongUsernameOrPassword, await provider.LoginAsync("ann", "secret"));
            Assert.Equal(LoginResult.Success, await provider.LoginAsync("ann", "new"));
            Assert.Equal("Ann B.", ((TestUser)provider.CurrentUser).DisplayName);
            Assert.True(await provider.ResetPasswordForUserByEmailAsync("ann@test.local"));
            Assert.False(await provider.ResetPasswordForUserByEmailAsync("nobody@test.local"));
        }

        [Fact]
        public async Task EverliveLoginWithoutASettingsTypeSucceedsWithNoSettings()
        {
            Backend.InitEverlive();
            // The first Init starts the server. The second Init replaces the provider with one
            // that has no SettingsType.
            CloudProvider.Init(new EverliveProviderSettings { ApiKey = "test-app", UserType = typeof(TestUser) });
            var provider = (ICloudProvider)CloudProvider.Current;
            await provider.CreateNewUserAsync(new TestUser { Username = "lee", Password = "pw" });
            Assert.Equal(LoginResult.Success, await provider.LoginAsync("lee", "pw"));
            // With no settings type, nothing is loaded as settings at login.
            Assert.Null(provider.CurrentSettings);
        }

        [Fact]
        public async Task AzureAccountsSignInThroughTheServiceAndLeaveTheRestUnimplemented()
        {
            var provider = Backend.InitAzure();
            // Azure login reports Succeeded, not the Success value the Everlive provider returns.
            Assert.Equal(LoginResult.Succeeded, await provider.LoginAsync("ignored", "ignored"));
            Assert.NotNull(((AzureUser)provider.CurrentUser).NativeId);
            await provider.LoadCurrentSettingsAsync();
            Assert.IsType<AzureSettings>(provider.CurrentSettings);
            // CheckForExistingUser throws as soon as it is called instead of returning a faulted
            // task, which is why the lambda does not await it.
            Assert.IsType<NotImplementedException>(Record.Exception(() => { provider.CheckForExistingUser("ann"); }));
            Assert.True(await provider.LogoutAsync());
            Assert.False(provider.IsLoggedIn);
            // Saving settings while logged out throws, as it does on the Everlive provider.
            await Assert.ThrowsAsync<InvalidOperationException>(() => provider.SaveSettingsAsync(new AzureSettings()));
        }

        [Fact]
        public async Task DataItemsAreCreatedReadUpdatedAndDeleted()
        {
            var provider = Backend.InitEverlive();
            var tea = new Product { Name = "Tea", Price = 3 };
            Assert.True(await provider.CreateDataItemAsync(tea));
            // CreateItemAsync returns the new item's id instead of a success flag.
            var coffeeId = await provider.CreateItemAsync(new Product { Name = "Coffee", Price = 5 });
            Assert.NotEqual(Guid.Empty, coffeeId);
            await provider.CreateItemAsync(new Product { Name = "Cocoa", Price = 4 });

            tea.Price = 3.5;
            Assert.True(await provider.UpdateDataItemAsync(tea));
            var all = (await provider.GetItemsByTypeAsync(typeof(Product))).Cast<Product>().ToList();
            // Items come back in creation order, and Tea's updated price is visible.
            Assert.Equal(new[] { "Tea", "Coffee", "Cocoa" }, all.Select(p => p.Name));
            Assert.Equal(3.5, all[0].Price);

            var service = new EverliveCloudDataService<Product>();
            Assert.Equal(3, (await service.GetItemsAsync()).Cast<Product>().Count());
            // With prices of 3.5, 5 and 4, Tea fails the strict bound at 3.5 and Cocoa is excluded
            // by name, so only Coffee's id is returned.
            service.Filter = p => p.Price > 3.5 && p.Name != "Cocoa";
            Assert.Equal(new[] { coffeeId }, (await service.GetItemsAsync()).Cast<Product>().Select(p => p.Id));

            Assert.True(await provider.DeleteDataItemAsync(tea));
            // Deleting an item that is already gone returns false instead of throwing.
            Assert.False(await provider.DeleteDataItemAsync(tea));
            Assert.True(await provider.DeleteDataItemsAsync(all.Skip(1)));
            Assert.Empty(await provider.GetItemsByTypeAsync(typeof(Product)));
        }

        [Fact]
        public async Task SettingsAreKeptPerUser()
        {
            var provider = Backend.InitEverlive();
            // Settings cannot be saved before anyone is logged in.
            await Assert.ThrowsAsync<InvalidOperationException>(() => provider.SaveSettingsAsync(new TestSettings()));
            await provider.CreateNewUserAsync(new TestUser { Username = "sam", Password = "pw" });
            await provider.CreateNewUserAsync(new TestUser { Username = "kim", Password = "pw" });
            await provider.LoginAsync("sam", "pw");

            var settings = (TestSettings)provider.CurrentSettings;
            // The settings that come with a newly registered user's login have an empty CreatedBy.
            Assert.Equal(Guid.Empty, settings.CreatedBy);
            settings.Theme = "dark";
            Assert.True(await provider.SaveSettingsAsync(settings));
            settings.Theme = "light";
            // Saving twice updates the one stored record instead of adding a second, as the Single
            // check shows.
            Assert.True(await provider.SaveSettingsAsync(settings));
            Assert.Single(await provider.GetItemsByTypeAsync(typeof(TestSettings)));

            await provider.LoginAsync("kim", "pw");
            // Another user starts with no theme, so settings are kept per user. Switching back
            // restores the last value saved, light.
            Assert.Null(((TestSettings)provider.CurrentSettings).Theme);
            await provider.LoginAsync("sam", "pw");
            Assert.Equal("light", ((TestSettings)provider.CurrentSettings).Theme);

            // LoadSettings sets CurrentSettings from the given object.
            provider.LoadSettings(new TestSettings { Theme = "local" });
            Assert.Equal("local", ((TestSettings)provider.CurrentSettings).Theme);
        }

        [Fact]
        public async Task FilesAreUploadedDownloadedAndDeleted()
        {
            var provider = Backend.InitEverlive();
            var id = await provider.UploadFileAsync("hello.txt", new MemoryStream(new byte[] { 1, 2, 3 }));
            var url = provider.GetFileDownloadUrl(id);
            // The download URL serves exactly the bytes that were uploaded.
            Assert.Equal(new byte[] { 1, 2, 3 }, new WebClient().DownloadData(url));

            Assert.True(await provider.DeleteFileAsync(id));
            // After deletion a second delete returns false, and the URL fails with a WebException.
            Assert.False(await provider.DeleteFileAsync(id));
            Assert.Throws<WebException>(() => new WebClient().DownloadData(url));
        }

        [Fact]
        public async Task DiagnosticsFeedbackAndNotificationsReachTheBackend()
        {
            var provider = Backend.InitEverlive();
            Assert.True(await provider.SendDiagnosticsInfoToCloudAsync(42, "stack trace"));

            await provider.CreateNewUserAsync(new TestUser { Username = "fay", Password = "pw" });
            await provider.LoginAsync("fay", "pw");
            var me = provider.CurrentUser.GetId();
            // The user's own message and a developer reply addressed to this user make up the
            // conversation. The reply addressed to another user id is not included.
            Assert.True(await provider.SendFeedbackAsync(new Feedback { UserId = me, Message = "Hi", IsNew = true }));
            await provider.CreateDataItemAsync(new Feedback { UserId = me, Message = "Reply", IsNew = true, IsSentByDeveloper = true, CreationDate = DateTime.UtcNow.AddMinutes(1) });
            await provider.CreateDataItemAsync(new Feedback { UserId = Guid.NewGuid(), Message = "Other user", IsNew = true, IsSentByDeveloper = true });

            var conversation = (await provider.GetFeedbackItemsAsync(typeof(Feedback), false)).Cast<Feedback>().ToList();
            // The user's message comes first, and the reply's creation date lies a minute ahead.
            // The user's message also got a creation date even though none was set on it.
            Assert.Equal(new object[] { "Hi", "Reply" }, conversation.Select(f => f.Message));
            Assert.NotEqual(default(DateTime), conversation[0].CreationDate);
            Assert.Equal(1, await provider.GetNewFeedbackMessagesCount(typeof(Feedback)));
            Assert.True(await provider.DeleteFeedbackItemsAsync(conversation.Take(1)));
            // With true as the second argument, the remaining conversation is only the reply.
            Assert.Equal(new object[] { "Reply" }, (await provider.GetFeedbackItemsAsync(typeof(Feedback), true)).Cast<Feedback>().Select(f => f.Message));

            var old = new Notification { Title = "Old", IsActive = true };
            await provider.CreateDataItemAsync(old);
            await provider.CreateDataItemAsync(new Notification { Title = "Inactive", IsActive = false });
            var latest = new Notification { Title = "New", IsActive = true, TaskToExecute = TaskToExecute.WebBrowserTask };
            await provider.CreateDataItemAsync(latest);

            // The inactive notification is left out, and the active ones come newest first.
            Assert.Equal(new object[] { "New", "Old" }, (await provider.GetNotificationItemsAsync(typeof(Notification), null, null)).Select(n => n.Title));
            // With no ids excluded and a one-hour span, the newest active notification is returned
            // first.
            Assert.Equal("New", (await provider.GetFirstNotification(typeof(Notification), new List<Guid>(), TimeSpan.FromHours(1))).Title);
            // Excluding the newest one's id makes the older notification come first.
            Assert.Equal("Old", (await provider.GetFirstNotification(typeof(Notification), new List<Guid> { latest.Id }, null)).Title);
            Assert.Equal(TaskToExecute.WebBrowser, (await provider.GetFirstNotification(typeof(Notification), null, null)).TaskToExecute);
            // Excluding Old leaves New as the single counted notification; excluding New with a
            // final argument of 1 counts none.
            Assert.Equal(1, await provider.GetNewNotificationItemsCountAsync(typeof(Notification), new List<Guid> { old.Id }, null, null));
            Assert.Equal(0, await provider.GetNewNotificationItemsCountAsync(typeof(Notification), new List<Guid> { latest.Id }, null, 1));
        }

        [Fact]
        public async Task AzureTablesStoreItemsAndSettings()
        {
            var provider = Backend.InitAzure();
            // Azure login also accepts null credentials.
            Assert.Equal(LoginResult.Succeeded, await provider.LoginAsync(null, null));
            await provider.LoadCurrentSettingsAsync();
            var settings = (AzureSettings)provider.CurrentSettings;
            Assert.True(await provider.SaveSettingsAsync(settings));
            await provider.LoadCurrentSettingsAsync();
            var stored = (AzureSettings)provider.CurrentSettings;
            // Reloading returns a new object whose CreatedBy matches the current user's native id.
            // Saving it again still leaves a single settings row.
            Assert.NotSame(settings, stored);
            Assert.Equal(((AzureUser)provider.CurrentUser).NativeId, stored.CreatedBy.ToString());
            Assert.True(await provider.SaveSettingsAsync(stored));
            Assert.Single(await provider.GetItemsByTypeAsync(typeof(AzureSettings)));

            var picture = new AzurePicture { PictureId = Guid.NewGuid() };
            Assert.True(await provider.CreateDataItemAsync(picture));
            var read = (AzurePicture)(await provider.GetItemsByTypeAsync(typeof(AzurePicture))).Single();
            Assert.Equal(picture.PictureId, read.PictureId);
            Assert.True(await provider.DeleteDataItemAsync(read));
            Assert.False(await provider.DeleteDataItemAsync(read));
            // CreateItemAsync is not implemented for Azure, while CreateDataItemAsync above is.
            await Assert.ThrowsAsync<NotImplementedException>(() => provider.CreateItemAsync(picture));
        }
    }
}
