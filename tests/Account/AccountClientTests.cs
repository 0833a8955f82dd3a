/*
 * Tests EverliveAccountManager sign-in against a BackendServer on a fresh loopback port. Each
 * manager is pointed at that server's accounts-info and identity paths. The tests check the
 * account key returned, when an issuer is accepted, and which exception comes back for a wrong
 * password, a non-WRAP challenge or a non-401 status. xUnit builds a new instance for each test,
 * so each test starts its own server and Dispose stops it. AnswerOnce supplies a throwaway
 * listener that answers a single request with a chosen status and challenge header.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Web;
using CloudBackend;
using SyriLin.Client;
using Xunit;

namespace DeveloperTools.Tests.Account
{
    /// <summary>
    /// EverliveAccountManager against the backend stand-in's accounts endpoint
    /// and WRAP identity service, then the challenge rules and the error paths.
    /// </summary>
    public class AccountClientTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the port is already chosen when the
        /// server is built, and Root uses the same value.
        /// </summary>
        private readonly int port = FreePort();
        private readonly BackendServer server;

        /// <summary>
        /// The server must be started before any request is made. Dispose stops it again so that
        /// its port is released once the test ends.
        /// </summary>
        public AccountClientTests()
        {
            this.server = new BackendServer(this.port);
            this.server.Start();
        }

        public void Dispose()
        {
            this.server.Stop();
        }

        private string Root
        {
            get { return "http://127.0.0.1:" + this.port; }
        }

        /// <summary>
        /// Null arguments fall back to this server's accounts-info and identity paths. The "tests"
        /// string is passed here and also as the last argument of every GetAccountInfoAsync call.
        /// </summary>
        private EverliveAccountManager Manager(string accountsUrl = null, string identityUrl = null)
        {
            return new EverliveAccountManager(accountsUrl ?? this.Root + BackendServer.AccountsInfoPath, "tests", identityUrl ?? this.Root + BackendServer.AccountsIdentityPath);
        }

        [Fact]
        public async Task GetAccountInfoAnswersTheWrapChallengeAndReturnsTheSignedInAccount()
        {
            // Each call uses a new manager, so ann's key is compared across two separate sign-ins,
            // while bob must get a different key.
            var ann = await this.Manager().GetAccountInfoAsync("ann", "ann-pw", "tests");
            var annAgain = await this.Manager().GetAccountInfoAsync("ann", "ann-pw", "tests");
            var bob = await this.Manager().GetAccountInfoAsync("bob", "bob-pw", "tests");

            Assert.False(string.IsNullOrEmpty(ann.AccountKey));
            Assert.Equal(ann.AccountKey, annAgain.AccountKey);
            Assert.NotEqual(ann.AccountKey, bob.AccountKey);
        }

        [Fact]
        public async Task IssuerCountsOnlyWhenSchemeHostAndPortMatchTheConfiguredService()
        {
            // Path, query and case may differ.
            var info = await this.Manager(identityUrl: "HTTP://127.0.0.1:" + this.port + "/Other/Path?x=1").GetAccountInfoAsync("cid", "pw", "tests");
            Assert.False(string.IsNullOrEmpty(info.AccountKey));

            // An issuer on another port than the configured service gets no credentials.
            var refused = await Assert.ThrowsAsync<ApplicationException>(() => this.Manager(identityUrl: "http://127.0.0.1:" + FreePort() + BackendServer.AccountsIdentityPath).GetAccountInfoAsync("cid", "pw", "tests"));
            // The second issuer uses a port that was just probed free, so it differs from the
            // configured service only in its port. The manager then fails with
            // ApplicationException and this exact message.
            Assert.Equal("Unable process the authentication headers", refused.Message);
        }

        [Fact]
        public async Task WrongPasswordThrowsWithTheIdentityServiceReason()
        {
            // Dan signs in successfully first. The second call with another password must then
            // fail with AuthenticationException carrying the identity service's reason text.
            await this.Manager().GetAccountInfoAsync("dan", "right", "tests");

            var refused = await Assert.ThrowsAsync<AuthenticationException>(() => this.Manager().GetAccountInfoAsync("dan", "wrong", "tests"));
            Assert.Equal("Invalid user name or password", refused.Message);
        }

        [Fact]
        public async Task RefusalsOtherThanAWrapChallengeThrow()
        {
            // The listener answers 401 with a Basic challenge. A 401 whose challenge is not WRAP
            // gives ApplicationException("Unsupported authentication").
            var unsupported = await Assert.ThrowsAsync<ApplicationException>(() => this.Manager(AnswerOnce(401, "Basic realm=\"x\"")).GetAccountInfoAsync("eve", "pw", "tests"));
            Assert.Equal("Unsupported authentication", unsupported.Message);

            // Only a 401 starts sign-in; any other final status is kept as the inner HttpException.
            var failed = await Assert.ThrowsAsync<ApplicationException>(() => this.Manager(AnswerOnce(404, null)).GetAccountInfoAsync("eve", "pw", "tests"));
            // The 404 reaches the caller as the InnerException, an HttpException whose GetHttpCode
            // returns the status.
            Assert.Equal(404, Assert.IsType<HttpException>(failed.InnerException).GetHttpCode());
        }

        /// <summary>
        /// Returns the URL right away, before any request arrives. The continuation answers only
        /// the first request: it sets the given status and adds a WWW-Authenticate header when
        /// challenge is not null. It then closes the listener, so a later request to the URL finds
        /// nothing listening.
        /// </summary>
        private static string AnswerOnce(int status, string challenge)
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            listener.GetContextAsync().ContinueWith(task =>
            {
                task.Result.Response.StatusCode = status;
                if (challenge != null)
                {
                    task.Result.Response.AddHeader("WWW-Authenticate", challenge);
                }

                task.Result.Response.Close();
                listener.Close();
            });
            return url;
        }

        /// <summary>
        /// Binding port 0 lets the operating system pick an unused loopback port. The probe is
        /// stopped so the caller can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }
    }
}
