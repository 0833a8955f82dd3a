/*
 * Drives the sign-in and application calls of EverliveAuthenticationManager, TfisHttpClient and
 * EverliveAccount against a BackendServer on a local port. The Backend class fixture starts that
 * server once for the whole class and, before any test runs, rewrites the static addresses those
 * clients read, so every call here goes to it. Because the server is shared, each test signs in
 * under fresh names from NewUser. SignIn keeps one order for every user: two tokens for two
 * scopes, then the account id, then the workspace id looked up with the first token.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CloudBackend;
using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Linq.Translators;
using SyriLin.Sdk.Core.Model.System.Metadata;
using SyriLin.Sdk.Core.Query.Definition.Sorting;
using Telerik.EverliveWizards;
using Xunit;

namespace DeveloperTools.Tests.CloudWizards
{
    /// <summary>
    /// The calls the cloud wizards' dialogs make (sign-in, app list and new app, new synchronization
    /// app), against the backend stand-in, which the wizards' settings point at.
    /// </summary>
    public class WizardCallsTests : IClassFixture<WizardCallsTests.Backend>
    {
        /// <summary>
        /// The fixture is not used here. Asking for it in the constructor is what makes xUnit
        /// create it, and so redirect the addresses, before the first test.
        /// </summary>
        public WizardCallsTests(Backend backend)
        {
        }

        [Fact]
        public void SignInGivesTokensAccountAndWorkspace()
        {
            var user = NewUser();
            var first = SignIn(user, "secret");
            var second = SignIn(user, "secret");

            // The two scopes give different tokens, while repeat sign-ins of one name reach the
            // same account and workspace. The account id is 32 characters long, and another name
            // gets another account.
            Assert.NotEqual(first.Token, first.EverliveToken);
            Assert.Equal(32, first.AccountId.Length);
            Assert.Equal(first.AccountId, second.AccountId);
            Assert.Equal(first.WorkspaceId, second.WorkspaceId);
            Assert.NotEqual(first.AccountId, SignIn(NewUser(), "secret").AccountId);
        }

        [Fact]
        public void SignInWithWrongPasswordFails()
        {
            var user = NewUser();
            SignIn(user, "secret");

            // This password differs from the first only in case and must still be refused, as an
            // InvalidOperationException with this exact message.
            var error = Assert.Throws<InvalidOperationException>(() => SignIn(user, "Secret"));
            Assert.Equal("Incorrect username or password!", error.Message);
        }

        [Fact]
        public void WorkspaceIsFoundByItsExactNameElseCreated()
        {
            var token = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(NewUser(), "secret"), "uri:windows-phone-extension").AccessToken;
            var account = EverliveAuthenticationManager.GetTapAccountId(token);
            var lowerCase = PostWorkspace(token, account, "photo album app");

            // A workspace whose name differs only in case already exists, yet a different id comes
            // back, so the lookup did not take it and created one. After another workspace is
            // posted under the mixed-case name, the lookup still returns the one it created.
            var created = EverliveAuthenticationManager.GetWorkspaceId(token, account);
            PostWorkspace(token, account, "Photo Album app");

            Assert.NotEqual(lowerCase, created);
            Assert.Equal(created, EverliveAuthenticationManager.GetWorkspaceId(token, account));
            // An unknown token makes both lookups return an empty string instead of throwing.
            Assert.Equal(string.Empty, EverliveAuthenticationManager.GetWorkspaceId("unknown-token", account));
            Assert.Equal(string.Empty, EverliveAuthenticationManager.GetTapAccountId("unknown-token"));
        }

        [Fact]
        public void AppsAreListedNewestFirstWithTheirKeys()
        {
            var ana = SignIn(NewUser(), "secret");
            var ben = SignIn(NewUser(), "secret");
            var created = new[] { "Notes", "Photos", "Shop" }.Select(name => CreateApp(ana, name)).ToList();
            CreateApp(ben, "Other");

            var account = new EverliveAccount(new EverliveAccountSettings { AuthorizationStrategy = AuthorizationStrategy.Tfis, AuthorizationData = ana.EverliveToken, ServiceUrl = EverliveAuthenticationManager.EVERLIVE_SERVICE_URL });
            // The listing uses the second-scope token with Tfis authorization and sorts by
            // CreatedAt descending. .Result blocks until the call ends.
            var apps = account.WorkWith().Applications().GetAll().SetSorting(new SortingDefinition("CreatedAt", OrderByDirection.Descending)).TryExecuteAsync().Result;

            Assert.True(apps.Success);
            // The exact sequence proves both the newest-first order and that the other user's app
            // is not listed. The first entry carries the key it was created with.
            Assert.Equal(new[] { "Shop", "Photos", "Notes" }, apps.Value.Select(a => a.Name));
            Assert.Equal(created[2].APIKey, apps.Value.First().APIKey);
            Assert.NotEqual(Guid.Empty, created[0].Id);
            Assert.NotEqual(created[0].APIKey, created[0].APIMasterKey);
        }

        [Fact]
        public void AppCreationFailureGivesBackTheUnsavedApp()
        {
            var ana = SignIn(NewUser(), "secret");
            var ben = SignIn(NewUser(), "secret");
            var app = new Application { Name = "Notes", Description = "notes" };

            // One call mixes one user's token with another user's workspace; the other call mixes
            // it with another user's account and workspace. Each returns the very instance passed
            // in rather than throwing, and the Id staying empty shows nothing was saved into it.
            Assert.Same(app, EverliveAuthenticationManager.CreateEverliveApplication(app, ana.EverliveToken, ana.AccountId, ben.WorkspaceId));
            Assert.Same(app, EverliveAuthenticationManager.CreateEverliveApplication(app, ana.EverliveToken, ben.AccountId, ben.WorkspaceId));
            Assert.Equal(Guid.Empty, app.Id);
        }

        [Fact]
        public void SynchronizationAppGetsItsTasksTypeWithTheMasterKey()
        {
            var ben = SignIn(NewUser(), "secret");
            var app = CreateApp(ben, "Tasks");
            var account = new EverliveAccount(new EverliveAccountSettings { AuthorizationStrategy = AuthorizationStrategy.Header, AuthorizationData = ben.EverliveToken, ServiceUrl = EverliveAuthenticationManager.EVERLIVE_SERVICE_URL, UseHttps = EverliveAuthenticationManager.EVERLIVE_USE_HTTPS });
            var tasks = new ContentType { Title = "Tasks", Name = "Tasks", Kind = ObjectKind.Data };

            // With the user's token in the header, creating a content type is refused with 401.
            var refused = account.WorkWith().Application(app.Id).Types().Create(tasks).TryExecuteAsync().Result;
            // Changing AuthorizationData on the same account object changes what later requests
            // send. The app's master key lets the same request succeed.
            account.AccountConnectionSettings.AuthorizationData = app.APIMasterKey;
            var created = account.WorkWith().Application(app.Id).Types().Create(tasks).TryExecuteAsync().Result;

            Assert.False(refused.Success);
            Assert.Equal(401, refused.Error.Code);
            Assert.True(created.Success, created.Error?.Message);
        }

        private static Application CreateApp(SignedIn user, string name)
        {
            return EverliveAuthenticationManager.CreateEverliveApplication(new Application { Name = name, Description = name + " app" }, user.EverliveToken, user.AccountId, user.WorkspaceId);
        }

        /// <summary>The calls of LoginForm.PerformTfisLogin.</summary>
        private static SignedIn SignIn(string user, string password)
        {
            var result = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(user, password), "uri:windows-phone-extension");
            // The second scope's token is the one the application calls take, kept as
            // EverliveToken.
            var result2 = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(user, password), "http://www.everlive.com");
            var account = EverliveAuthenticationManager.GetTapAccountId(result.AccessToken);
            return new SignedIn { Token = result.AccessToken, EverliveToken = result2.AccessToken, AccountId = account, WorkspaceId = EverliveAuthenticationManager.GetWorkspaceId(result.AccessToken, account) };
        }

        /// <summary>
        /// Posts a workspace straight to the workspaces endpoint with the bearer token and returns
        /// the id from the JSON reply. This lets a test create workspaces outside the manager.
        /// </summary>
        private static string PostWorkspace(string token, string account, string name)
        {
            using (var client = new WebClient())
            {
                client.Headers["Authorization"] = "Bearer " + token;
                var answer = client.UploadString(EverliveAuthenticationManager.TAP_URL + "/api/v1/workspaces", "{\"accountId\":\"" + account + "\",\"name\":\"" + name + "\"}");
                return (string)Newtonsoft.Json.Linq.JObject.Parse(answer)["id"];
            }
        }

        private static string NewUser()
        {
            return "user-" + Guid.NewGuid().ToString("N");
        }

        internal class SignedIn
        {
            public string Token;
            public string EverliveToken;
            public string AccountId;
            public string WorkspaceId;
        }

        /// <summary>One backend stand-in for these tests; the wizards' settings point at it.</summary>
        public class Backend : IDisposable
        {
            private readonly BackendServer server;

            public Backend()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                this.server = new BackendServer(port);
                this.server.Start();
                // The chained assignment gives the identity and workspace calls the same base
                // address. The service address below carries host and port only, without a scheme,
                // and HTTPS is turned off to match the plain http address.
                TfisHttpClient.identityUrl = EverliveAuthenticationManager.TAP_URL = "http://127.0.0.1:" + port;
                EverliveAuthenticationManager.EVERLIVE_SERVICE_URL = "127.0.0.1:" + port;
                EverliveAuthenticationManager.EVERLIVE_USE_HTTPS = false;
            }

            public void Dispose()
            {
                this.server.Stop();
            }
        }
    }
}
