/*
 * Obtains access tokens through an OAuth password grant. One shared client instance posts the
 * credentials as a form body to the token endpoint and converts the JSON reply into an
 * AccessTokenModel. A non-OK status becomes InvalidOperationException, which LoginForm catches.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Telerik.EverliveWizards
{
    using Newtonsoft.Json;

    class TfisHttpClient : HttpWebClient
    {
        private static object syncLock = new object();

        private const string tfisWrapAuthentication = "/v2/oauth/telerik/token";

        private static TfisHttpClient _instance;

        public static string identityUrl = "https://identity.telerik.com";

        /// <summary>
        /// Creates the shared instance on first use. The second null check inside the lock stops a
        /// thread that waited on the lock from creating another instance.
        /// </summary>
        public static TfisHttpClient GetInstance()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new TfisHttpClient();
                    }
                }
            }

            return _instance;
        }

        public AccessTokenModel AcquireAccessTokenWithPassword(UserModel userModel, string clientId)
        {
            var url = identityUrl + tfisWrapAuthentication;
            string name = userModel.UserName;
            string password = userModel.Password;

            WebHeaderCollection responseHeaders;

            NameValueCollection formData = new NameValueCollection();
            formData["grant_type"] = "password";
            formData["username"] = name;
            formData["password"] = password;
            // Passing false omits the leading ?, giving a body like
            // grant_type=password&username=u&password=p with the values encoded.
            byte[] data = Encoding.UTF8.GetBytes(formData.ToQueryString(false));
            string response;
            var auth = "Basic CLIENT_CREDENTIALS_PLACEHOLDER";
            var result = Request(auth, url, out response, out responseHeaders, data, "POST", "application/x-www-form-urlencoded");

            if (result == HttpStatusCode.OK)
            {
                UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(response);


                // expires_in arrives as a string and is parsed here. A non-numeric value throws
                // FormatException.
                return new AccessTokenModel(userInfo.access_token, int.Parse(userInfo.expires_in));

            }

            throw new InvalidOperationException("Incorrect username or password!");
        }

        public class UserInfo
        {
            public string access_token { get; set; }

            public string expires_in { get; set; }

        }

    }
}
