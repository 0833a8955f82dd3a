/*
 * Obtains an access token by posting a username and password as a form to the base URL and turning
 * the reply into a TfisAuthenticationResult. AuthenticateAsync calls GetRawAccessToken, which
 * encodes the credentials with ToQueryString and sends them through RestHttpRequest.
 * DeserializeToken then parses the body of a 200 reply. The Cookies list is shared by every
 * request this instance makes, so cookies set by one successful response are sent on later calls.
 */
namespace Telerik.Tfis.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using SyriLin.Client.Tfis;
    using Telerik.Tfis.Client.Http;

    public class TfisManager
    {
        private string issuerUrl;
        private readonly string baseUrl;
        private readonly string clientId;

        public TfisManager(string baseUrl, string clientId)
        {
            this.baseUrl = baseUrl;
            this.clientId = clientId;

            this.Cookies = new List<Cookie>();
        }

        public IList<Cookie> Cookies { get; private set; }

        public string IssuerUrl
        {
            get
            {
                // The URL is built on first read and then cached. For example, a base ending in
                // "/token/" with client id "a b" gives ".../token?wrap_client_id=a+b".
                if (string.IsNullOrEmpty(this.issuerUrl))
                {
                    this.issuerUrl =
                        VirtualPathUtility.RemoveTrailingSlash(this.baseUrl) +
                        "?wrap_client_id=" +
                        HttpUtility.UrlEncode(this.clientId);
                }

                return this.issuerUrl;
            }
        }

        /// <summary>
        /// No exception escapes this method. A 200 reply sets Token and Success. Any other status
        /// copies StatusDescription into Error, which is null when no response arrived. A thrown
        /// exception, including a failed token parse, leaves Success false with the exception text
        /// as Error.
        /// </summary>
        public async Task<TfisAuthenticationResult> AuthenticateAsync(string username, string password)
        {
            var authenticationResult = new TfisAuthenticationResult();
            authenticationResult.Success = false;
            
            try
            {
                RestHttpResponse accessTokenResponse = await this.GetRawAccessToken(username, password);

                if (accessTokenResponse.HttpStatusCode == HttpStatusCode.OK)
                {
                    authenticationResult.Token = this.DeserializeToken(accessTokenResponse.Body);
                    authenticationResult.Success = true;
                }
                else
                {
                    authenticationResult.Error = accessTokenResponse.StatusDescription;
                }
            }
            catch (Exception e)
            {
                authenticationResult.Error = e.ToString();
            }

            return authenticationResult;       
        }

        private Token DeserializeToken(String rawToken)
        {
            // ParseQueryString URL-decodes the values:
            // "wrap_access_token=abc&wrap_access_token_expires_in=3600" gives AccessToken "abc"
            // and 3600. A missing or non-numeric expiry makes int.Parse throw.
            var queryStringToken = HttpUtility.ParseQueryString(rawToken);

            return new Token()
            {
                AccessToken = queryStringToken["wrap_access_token"],
                AccessTokenExpiresIn = int.Parse(queryStringToken["wrap_access_token_expires_in"])
            };
        }

        private async Task<RestHttpResponse> GetRawAccessToken(string username, string password)
        {
            var parameters = new NameValueCollection();
            parameters.Add("wrap_username", username);
            parameters.Add("wrap_password", password);
            parameters.Add("wrap_client_id", this.clientId);

            // With omitEmpty false, empty fields are kept, so an empty password is still sent as
            // "wrap_password=".
            var data = Encoding.UTF8.GetBytes(ToQueryString(parameters, omitEmpty: false));
            var request = new RestHttpRequest(this.baseUrl, data, "POST", this.Cookies, "application/x-www-form-urlencoded");
            
            return await request.ExecuteAsync();
        }

        private static string ToQueryString(NameValueCollection parameters, bool omitEmpty)
        {
            var list = new List<string>();

            for (var i = 0; i < parameters.Count; i++)
            {
                var values = parameters.GetValues(i);

                if (values != null)
                {
                    foreach (var value in values)
                    {
                        var addValue = omitEmpty ? !string.IsNullOrEmpty(value) : true;

                        if (addValue)
                        {
                            // Keys are written as they are and only values are URL-encoded, e.g.
                            // "wrap_username=a%40b" for username "a@b". Each value of a
                            // multi-valued key becomes its own pair.
                            list.Add(parameters.GetKey(i) + '=' + HttpUtility.UrlEncode(value));
                        }
                    }
                }
            }

            return string.Join("&", list.ToArray());
        }
    }
}
