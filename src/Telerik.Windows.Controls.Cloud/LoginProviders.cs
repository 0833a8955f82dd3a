/*
 * Defines login providers that run an OAuth sign-in inside a WebBrowser control and keep the
 * resulting tokens. StartLoginProcedure navigates the browser to the provider's authorization
 * page, and later navigations are handed to TryRetrieveAccessToken; a true result means
 * AccessToken, and for Google also RefreshToken, has been set. Facebook takes the token straight
 * from the redirect URL. Google reads an authorization code from the page title, exchanges it for
 * tokens with a POST to its token endpoint, and parses the JSON reply into GoogleLoginInfo.
 * LoginEventArgs carries an identification and an optional provider, and it can be cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls.Cloud.Authentication;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// Base for all providers: ClientId, ClientSecret, RedirectUri and Scopes are set by the app or
    /// a subclass, and the internal members do nothing or return null until a subclass overrides
    /// them.
    /// </summary>
    public abstract class LoginProviderInfo
    {
        /// <summary>
        /// Resource path prefix of this assembly that subclasses append an image path to. For
        /// example, appending '/Authentication/Images/Facebook.png' gives
        /// '/Telerik.Windows.Controls.Cloud;Component/Authentication/Images/Facebook.png'.
        /// </summary>
        private string iconUri = "/Telerik.Windows.Controls.Cloud;Component";

        public string Icon
        {
            get
            {
                return this.iconUri;
            }
            set
            {
                if (value != this.iconUri)
                {
                    this.iconUri = value;
                }
            }
        }

        public string ClientId
        {
            get;
            set;
        }

        public string ClientSecret
        {
            get;
            set;
        }

        public string RedirectUri
        {
            get;
            set;
        }

        public string Scopes
        {
            get;
            set;
        }

        public abstract LoginProvider Provider
        {
            get;
        }

        /// <summary>
        /// Null for providers that issue no refresh token; among the providers here, only
        /// GoogleLoginProvider overrides it.
        /// </summary>
        internal virtual string RefreshToken
        {
            get
            {
                return null;
            }
        }

        internal virtual string AccessToken
        {
            get
            {
                return null;
            }
        }

        internal virtual void StartLoginProcedure(WebBrowser browser)
        {
        }

        /// <summary>
        /// The base returns no task. Each provider here overrides it to inspect a navigation and
        /// report whether a token was obtained.
        /// </summary>
        internal virtual Task<bool> TryRetrieveAccessToken(WebBrowser browser, NavigationEventArgs args)
        {
            return null;
        }
    }

    /// <summary>
    /// Cancelable event data: a handler can set Cancel, and Provider is null when the one-argument
    /// constructor is used.
    /// </summary>
    public class LoginEventArgs : System.ComponentModel.CancelEventArgs
    {
        public LoginEventArgs(string identification)
        {
            this.Identification = identification;
            this.Provider = null;
        }

        public LoginEventArgs(string identification, LoginProvider provider)
        {
            this.Identification = identification;
            this.Provider = provider;
        }

        public string Identification { get; private set; }

        public LoginProvider? Provider { get; private set; }
    }

    public class FacebookLoginProvider : LoginProviderInfo
    {
        private string accessToken;

        /// <summary>
        /// Appending to the base Icon yields this assembly's Facebook image path, and the 'email'
        /// scope is requested by default.
        /// </summary>
        public FacebookLoginProvider()
        {
            this.Icon += "/Authentication/Images/Facebook.png";
            this.Scopes = "email";
        }

        public override LoginProvider Provider
        {
            get { return LoginProvider.Facebook; }
        }

        internal override string AccessToken
        {
            get { return this.accessToken; }
        }

        internal override async Task<bool> TryRetrieveAccessToken(WebBrowser browser, NavigationEventArgs args)
        {
            // Only absolute URIs are inspected; a relative navigation reports no token.
            if (args.Uri.IsAbsoluteUri)
            {
                string uri = args.Uri.ToString();
                // The token arrives in the redirect URL. For example,
                // '...login_success.html#access_token=ABC&expires_in=5000' splits on '&' into
                // '...#access_token=ABC' and 'expires_in=5000'.
                string[] tokens = uri.Split(new char[] { '&' });

                foreach (string token in tokens)
                {
                    if (token.Contains("access_token="))
                    {
                        // Splitting '...#access_token=ABC' on '=' gives the prefix and 'ABC', so
                        // index 1 holds the token value. The first matching piece decides the
                        // result.
                        string[] tokenComponents = token.Split(new char[] { '=' });

                        if (tokenComponents.Length > 1)
                        {
                            await Task.Run(() =>
                            {
                                this.accessToken = tokenComponents[1];
                                return true;
                            });
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the implicit flow (response_type=token), so the token comes back in the URL of the
        /// fixed Facebook success page that TryRetrieveAccessToken examines.
        /// </summary>
        internal override void StartLoginProcedure(WebBrowser browser)
        {
            string url = "https://www.facebook.com/dialog/oauth?client_id=" + this.ClientId + "&response_type=token&redirect_uri=https://www.facebook.com/connect/login_success.html&scope=" + this.Scopes;
            browser.Navigate(new Uri(url));
        }
    }
}

namespace Telerik.Windows.Controls.Cloud.Authentication
{
    /// <summary>
    /// Maps the token endpoint's JSON field names to properties through the JsonProperty names; any
    /// field missing from the reply keeps its default value.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    internal class GoogleLoginInfo
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }
    }
}

namespace Telerik.Windows.Controls.Cloud
{
    public class GoogleLoginProvider : LoginProviderInfo
    {
        private const string BASE_URI = "https://accounts.google.com/o/oauth2/auth";
        private const string RESPONSE_TYPE = "response_type";
        private const string REDIRECT_URI = "redirect_uri";
        private const string SCOPE = "scope";
        private const string CLIENT_ID = "client_id";

        private string accessToken;
        private string refreshToken;

        /// <summary>
        /// The out-of-band redirect URI makes Google show the authorization code in the title of
        /// the result page instead of redirecting, and the default scope asks for the user's email.
        /// </summary>
        public GoogleLoginProvider()
        {
            this.Icon += "/Authentication/Images/Google.png";
            this.RedirectUri = "urn:ietf:wg:oauth:2.0:oob";
            this.Scopes = "https://www.googleapis.com/auth/userinfo.email";
        }

        public override LoginProvider Provider
        {
            get { return LoginProvider.Google; }
        }

        internal override string AccessToken
        {
            get { return this.accessToken; }
        }

        internal override string RefreshToken
        {
            get { return this.refreshToken; }
        }

        internal async override Task<bool> TryRetrieveAccessToken(WebBrowser browser, NavigationEventArgs args)
        {
            // The title is read through script because the code is not in the URL. A title such as
            // 'Success code=XYZ' passes both checks; only the 'success' check ignores case.
            string title = (string)browser.InvokeScript("eval", new string[] { "document.title.toString()" });
            if (title.ToLower().Contains("success") && title.Contains("code="))
            {
                // Splitting 'Success code=XYZ' on '=' gives 'Success code' and 'XYZ', so index 1
                // is the code.
                string[] components = title.Split(new char[] { '=' });
                if (components.Length > 1)
                {
                    string code = components[1];
                    // Exchanges the one-time code for tokens with a form-encoded POST. The body is
                    // written and the stream closed before the response is requested.
                    var request = WebRequest.CreateHttp("https://accounts.google.com/o/oauth2/token");
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";

                    using (var postStream = await request.GetRequestStreamAsync())
                    {
                        // Each value is escaped so that characters such as '&' or '=' cannot split
                        // fields. The body ends up as
                        // 'code=...&client_id=...&client_secret=...&redirect_uri=...&grant_type=authorization_code'.
                        var writer = new StreamWriter(postStream);
                        writer.Write("code=" + Uri.EscapeDataString(code) + "&");
                        writer.Write("client_id=" + Uri.EscapeDataString(this.ClientId) + "&");
                        writer.Write("client_secret=" + Uri.EscapeDataString(this.ClientSecret) + "&");
                        writer.Write("redirect_uri=" + Uri.EscapeDataString(this.RedirectUri) + "&");
                        writer.Write("grant_type=authorization_code");

                        // The writer itself is never disposed, so this flush is what moves its
                        // buffered text into the request stream before the using block closes it.
                        await writer.FlushAsync();
                    }

                    // Error statuses also arrive here as a response, through the WebException
                    // handling in GetResponseAsync.
                    using (WebResponse response = await HttpWebRequestExt.GetResponseAsync(request))
                    {
                        var stream = response.GetResponseStream();
                        string jsonString = await new StreamReader(stream).ReadToEndAsync();
                        // With an error response the JSON has no access token, so the tokens stay
                        // null and false is returned.
                        GoogleLoginInfo loginInfo = JsonConvert.DeserializeObject<GoogleLoginInfo>(jsonString);
                        this.accessToken = loginInfo.AccessToken;
                        this.refreshToken = loginInfo.RefreshToken;

                        // True only when the reply contained an access token; the refresh token
                        // may still be null.
                        return this.accessToken != null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Requests response_type=code, so the page yields a code that TryRetrieveAccessToken must
        /// exchange for tokens. The parameters are joined as given, without escaping.
        /// </summary>
        internal override void StartLoginProcedure(WebBrowser browser)
        {
            string url = "https://accounts.google.com/o/oauth2/auth?" + "scope=" + this.Scopes + "&response_type=code" + "&redirect_uri=" + this.RedirectUri + "&client_id=" + this.ClientId;
            browser.Navigate(new Uri(url, UriKind.RelativeOrAbsolute));
        }
    }
}
