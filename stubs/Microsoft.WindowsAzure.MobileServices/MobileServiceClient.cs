// Stand-in for the mobile-service client library: the client (application URI and key), the provider sign-in (a plain
// stand-in: the service's login endpoint answers with a user), and the HTTP calls that the tables make. Items are
// written with Json.NET; properties marked [CreatedAt]/[UpdatedAt] travel as the service's createdAt/updatedAt columns.
using System;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new SystemPropertyResolver() });
        private readonly HttpClient client = new HttpClient();

        public MobileServiceClient(string applicationUri, string applicationKey)
        {
            this.ApplicationUri = new Uri(applicationUri.EndsWith("/") ? applicationUri : applicationUri + "/");
            this.ApplicationKey = applicationKey;
        }

        public Uri ApplicationUri { get; private set; }

        public string ApplicationKey { get; private set; }

        public MobileServiceUser CurrentUser { get; set; }

        public async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider)
        {
            // Unlike the library, whose LoginAsync shows the provider's sign-in page, this stub
            // shows no page: it posts an empty JSON object to login/ plus the provider's name in
            // lower case (MicrosoftAccount gives login/microsoftaccount), then builds the user
            // from the reply's user.userId and authenticationToken.
            var result = await this.SendAsync("POST", "login/" + provider.ToString().ToLowerInvariant(), new JObject());
            this.CurrentUser = new MobileServiceUser((string)result["user"]["userId"]) { MobileServiceAuthenticationToken = (string)result["authenticationToken"] };
            return this.CurrentUser;
        }

        public void Logout()
        {
            this.CurrentUser = null;
        }

        public MobileServiceTable<T> GetTable<T>()
        {
            return new MobileServiceTable<T>(this);
        }

        public MobileServiceTable GetTable(string tableName)
        {
            return new MobileServiceTable(this, tableName);
        }

        internal async Task<JToken> SendAsync(string method, string relativeUri, JToken body)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), new Uri(this.ApplicationUri, relativeUri));
            request.Headers.Add("X-ZUMO-APPLICATION", this.ApplicationKey ?? string.Empty);
            if (this.CurrentUser != null)
            {
                request.Headers.Add("X-ZUMO-AUTH", this.CurrentUser.MobileServiceAuthenticationToken);
            }

            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }

            var response = await this.client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                var error = string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
                throw new MobileServiceInvalidOperationException(error is JObject ? (string)error["message"] : response.ReasonPhrase, request, response);
            }

            return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
        }

        private class SystemPropertyResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<CreatedAtAttribute>() != null)
                {
                    property.PropertyName = "createdAt";
                }
                else if (member.GetCustomAttribute<UpdatedAtAttribute>() != null)
                {
                    property.PropertyName = "updatedAt";
                }

                return property;
            }
        }
    }

    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            this.UserId = userId;
        }

        public string UserId { get; set; }

        public string MobileServiceAuthenticationToken { get; set; }
    }

    public enum MobileServiceAuthenticationProvider
    {
        MicrosoftAccount,
        Google,
        Twitter,
        Facebook,
        WindowsAzureActiveDirectory
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            this.Request = request;
            this.Response = response;
        }

        public HttpRequestMessage Request { get; private set; }

        public HttpResponseMessage Response { get; private set; }
    }

    /// <summary>Marks the property that holds the service's creation time of an item.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CreatedAtAttribute : Attribute
    {
    }

    /// <summary>Marks the property that holds the service's last update time of an item.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UpdatedAtAttribute : Attribute
    {
    }
}
