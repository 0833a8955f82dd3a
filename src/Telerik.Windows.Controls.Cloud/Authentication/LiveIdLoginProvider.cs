/*
 * Signs a user in to the Live ID service inside an embedded phone browser using the OAuth
 * authorization-code flow. StartLoginProcedure sends the browser to the authorize page with the
 * client id, scopes and redirect address. The caller then passes each later navigation to
 * TryRetrieveAccessToken. That method ignores pages until the browser reaches the redirect address
 * carrying a code, posts the code with the client id and secret to the token endpoint, and parses
 * the JSON reply into LiveIdLoginInfo. The access token is kept in a private field that
 * AccessToken exposes, so it stays null until an exchange yields one.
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

namespace Telerik.Windows.Controls.Cloud.Authentication
{
    /// <summary>
    /// JsonProperty names map the reply's snake_case keys onto these properties when the token
    /// reply is deserialized.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    internal class LiveIdLoginInfo
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; }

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
    public class LiveIDLoginProvider : LoginProviderInfo
    {
        private const string BASE_URI = "https://login.live.com/oauth20_authorize.srf";
        private const string RESPONSE_TYPE = "response_type";
        private const string REDIRECT_URI = "redirect_uri";
        private const string SCOPE = "scope";
        private const string CLIENT_ID = "client_id";

        /// <summary>
        /// Null until TryRetrieveAccessToken parses a token reply; each exchange overwrites it.
        /// </summary>
        private string accessToken;

        /// <summary>
        /// The desktop redirect address lets the app see the code in the browser's address without
        /// its own web endpoint.
        /// </summary>
        public LiveIDLoginProvider()
        {
            // Appends to the resource base path set in LoginProviderInfo, so it has to stay +=
            // rather than =.
            this.Icon += "/Authentication/Images/LiveId.png";
            this.RedirectUri = "https://login.live.com/oauth20_desktop.srf";
            // The app must set ClientId and ClientSecret, and may replace these defaults, before
            // StartLoginProcedure runs.
            this.Scopes = "wl.signin";
        }

        public override LoginProvider Provider
        {
            get { return LoginProvider.LiveId; }
        }

        internal override string AccessToken
        {
            get
            {
                return this.accessToken;
            }
        }

        internal override void StartLoginProcedure(WebBrowser browser)
        {
            // response_type=code makes the service return a short-lived code in the redirect
            // rather than the token itself; the values are joined as they stand.
            string url = "https://login.live.com/oauth20_authorize.srf" + "?client_id=" + this.ClientId + "&scope=" + this.Scopes + "&response_type=code" + "&redirect_uri=" + this.RedirectUri;
            browser.Navigate(new Uri(url, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Returns false for each navigation that is not a usable redirect, so it can be called on
        /// every navigation until it first returns true.
        /// </summary>
        internal async override Task<bool> TryRetrieveAccessToken(WebBrowser browser, NavigationEventArgs args)
        {
            var authUri = args.Uri.ToString();

            // Navigations to pages other than the redirect address are steps in the sign-in
            // itself, not results.
            if (!authUri.Contains(this.RedirectUri))
            {
                return false;
            }

            // A redirect without "code=", such as one reporting refused consent, ends as false.
            if (authUri.Contains("code="))
            {
                // The first '=' is taken to belong to "code=", so the redirect address must carry
                // no other query value before it.
                string[] components = authUri.Split(new char[] { '=' });

                if (components.Length > 1)
                {
                    // For "...desktop.srf?code=abc&lc=1033", splitting on '=' gives
                    // ["...desktop.srf?code", "abc&lc", "1033"], so this element is "abc&lc".
                    string code = components[1];
                    // Cuts off any parameters that follow the code, e.g. "abc&lc=1033" becomes
                    // "abc".
                    int ampersandIndex = code.IndexOf('&');
                    if (ampersandIndex >= 0)
                    {
                        code = code.Substring(0, ampersandIndex);
                    }

                    // Trades the code for tokens at the token endpoint, sending a form-encoded
                    // body with each value escaped.
                    var request = WebRequest.CreateHttp("https://login.live.com/oauth20_token.srf");
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";

                    // The body has to be written, flushed and its stream disposed before the
                    // response is requested.
                    using (var postStream = await request.GetRequestStreamAsync())
                    {
                        var writer = new StreamWriter(postStream);
                        writer.Write("code=" + Uri.EscapeDataString(code) + "&");
                        writer.Write("client_id=" + Uri.EscapeDataString(this.ClientId) + "&");
                        writer.Write("client_secret=" + Uri.EscapeDataString(this.ClientSecret) + "&");
                        // Must equal the redirect address used when starting the login, or the
                        // code exchange fails.
                        writer.Write("redirect_uri=" + Uri.EscapeDataString(this.RedirectUri) + "&");
                        writer.Write("grant_type=authorization_code");

                        await writer.FlushAsync();
                    }

                    using (WebResponse response = await HttpWebRequestExt.GetResponseAsync(request))
                    {
                        var stream = response.GetResponseStream();
                        string jsonString = await new StreamReader(stream).ReadToEndAsync();
                        // An error reply carries no access token, so false is returned.
                        LiveIdLoginInfo loginInfo = JsonConvert.DeserializeObject<LiveIdLoginInfo>(jsonString);
                        // Assigned even when the reply has no token, so a failed exchange replaces
                        // a token from an earlier success with null.
                        this.accessToken = loginInfo.AccessToken;
                        return this.accessToken != null;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
