/*
 * Fetches account information from an accounts endpoint and signs in only when the endpoint asks
 * for it. GetAccountInfoAsync first sends a GET with no credentials. On a 401 it hands the request
 * and response to ExecuteAuthenticatedRequest, which reads the WRAP challenge and takes its
 * issuer. It then checks through IsIdentityProvidersServiceUrl that the issuer is the configured
 * identity service, signs in through TfisManager, and re-sends the same request with the returned
 * cookies and the headers from BuildAuthorizationHeaders. Only a final 200 body is deserialized;
 * any other outcome raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using SyriLin.Client.Contracts;
using SyriLin.Client.Tfis;
using Telerik.Tfis.Client;
using Telerik.Tfis.Client.Http;

namespace SyriLin.Client
{
    public class EverliveAccountManager
    {
        public EverliveAccountManager(string accountsEndpointUrl, string clientId, string identityProvidersServiceUrl)
        {
            this.AccountsEndpointUrl = accountsEndpointUrl;
            this.IdentityProvidersServiceUrl = identityProvidersServiceUrl;
            this.ClientId = clientId;
        }

        public string ClientId { get; private set; }

        public string IdentityProvidersServiceUrl { get; private set; }

        public string EverliveBaseUrl { get; private set; }

        public string AccountsEndpointUrl { get; private set; }

        public async Task<AccountInformation> GetAccountInfoAsync(string user, string password, string source)
        {
            List<Cookie> requestCookies = new List<Cookie>();

            NameValueCollection headers = new NameValueCollection();
            headers.Add("Everlive-User-Agent", source);
            // This same request object is kept and, after a 401, executed again with sign-in
            // cookies and headers added, so the user agent header goes out on both attempts.
            var request = new RestHttpRequest(this.AccountsEndpointUrl, null, "GET", requestCookies, "application/json", headers);

            RestHttpResponse response = await request.ExecuteAsync();
            // Only a 401 triggers the sign-in path; any other failure code falls straight through
            // to the exception below.
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                //try to authenticate
                response = await this.ExecuteAuthenticatedRequest(request, response, user, password);
            }

            // A 200 from either the first or the retried call is parsed as JSON into
            // AccountInformation; any other status, including a second 401, is wrapped in an
            // HttpException carrying the code and description.
            if (response.HttpStatusCode == HttpStatusCode.OK)
            {
                var serializer = new JavaScriptSerializer();
                return serializer.Deserialize<AccountInformation>(response.Body);
            }

            var httpException = new HttpException((int)response.HttpStatusCode, response.StatusDescription);
            throw new ApplicationException("Unable to get applications", httpException);
        }

        /// <summary>
        /// Compares only scheme, host and port, ignoring case and path, so an issuer that differs
        /// from the service URL only in path or letter case matches, while a different scheme or
        /// port does not; a value that is not an absolute URI yields false.
        /// </summary>
        private bool IsIdentityProvidersServiceUrl(string url)
        {
            Uri issuerUri;
            Uri serviceUri;
            return Uri.TryCreate(url, UriKind.Absolute, out issuerUri)
                && Uri.TryCreate(this.IdentityProvidersServiceUrl, UriKind.Absolute, out serviceUri)
                && Uri.Compare(issuerUri, serviceUri, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// A token abc gives the header Authorization: WRAP access_token="abc", sent together with
        /// a WWW-Authenticate value of WRAP.
        /// </summary>
        private NameValueCollection BuildAuthorizationHeaders(string accessToken)
        {
            NameValueCollection headers = new NameValueCollection();
            headers.Add("WWW-Authenticate", "WRAP");
            headers.Add("Authorization", string.Format("WRAP access_token=\"{0}\"", accessToken));

            return headers;
        }

        /// <summary>
        /// Requires a WRAP challenge; another scheme, or an issuer that is missing or not on the
        /// configured identity service, ends in an ApplicationException, and a failed sign-in
        /// raises AuthenticationException with the service's error text.
        /// </summary>
        private async Task<RestHttpResponse> ExecuteAuthenticatedRequest(RestHttpRequest request, RestHttpResponse unauthorizedResponse, string user, string password)
        {
            var wwwAuthHeader = unauthorizedResponse.ResponseHeaders["WWW-Authenticate"];
            if (!wwwAuthHeader.StartsWith("WRAP"))
            {
                throw new ApplicationException("Unsupported authentication");
            }

            // Each comma-separated parameter keeps the text between its first and second '=' with
            // quotes removed, so issuer="abc" gives abc; if several issuer parameters appear, the
            // last one wins.
            var tokens = wwwAuthHeader.Substring("WRAP ".Length).Split(',');
            string issuer = null;
            foreach (var token in tokens)
            {
                var wrapParam = token.Trim();
                var paramValue = wrapParam.Split('=')[1].Replace("\"", "");
                if (!wrapParam.StartsWith("realm") && wrapParam.StartsWith("issuer"))
                {
                    issuer = paramValue;
                }
            }

            if (!string.IsNullOrEmpty(issuer) && this.IsIdentityProvidersServiceUrl(issuer))
            {
                TfisManager tfisManager = new TfisManager(issuer, this.ClientId);

                TfisAuthenticationResult result = await tfisManager.AuthenticateAsync(user, password);
                if (!result.Success)
                {
                    throw new AuthenticationException(result.Error);
                }

                // The cookies read from tfisManager after sign-in are added to the request
                // alongside these token headers before it is sent again.
                var headers = this.BuildAuthorizationHeaders(result.Token.AccessToken);

                //append TFIS specific cookies
                foreach (var cookie in tfisManager.Cookies)
                {
                    request.Cookies.Add(cookie);
                }

                foreach (var headerName in headers.AllKeys)
                {
                    request.Headers.Add(headerName, headers[headerName]);
                }

                // The request is retried once, and its response goes back unchanged to
                // GetAccountInfoAsync, which decides between success and the exception.
                return await request.ExecuteAsync();
            }

            throw new ApplicationException("Unable process the authentication headers");
        }
    }
}
