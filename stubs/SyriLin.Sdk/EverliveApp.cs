// Stand-in for the backend SDK's entry point (SyriLin.Sdk.Core): the app settings, the app holding the HTTP client and
// the access token, and WorkWith(), the fluent client over data, users, authentication and files.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using SyriLin.Sdk.Core.Facades;

namespace SyriLin.Sdk.Core
{
    public class EverliveAppSettings
    {
        /// <summary>Host and port of the backend service (e.g. "127.0.0.1:3000").</summary>
        public static string DefaultServiceUrl = "127.0.0.1:3000";

        public string ApiKey { get; set; }

        public bool UseHttps { get; set; }
    }

    /// <summary>Where a request goes and how it is authorized: an app (API key, user token) or an account.</summary>
    internal interface IConnection
    {
        HttpClient Client { get; }

        string BaseUrl { get; }

        AuthenticationHeaderValue Authorization { get; }
    }

    public class EverliveApp : IConnection
    {
        public EverliveApp(EverliveAppSettings settings)
        {
            this.AppSettings = settings;
            this.Client = new HttpClient();
        }

        public EverliveAppSettings AppSettings { get; private set; }

        /// <summary>The token of the logged-in user, sent with every request; null when nobody is logged in.</summary>
        public string AccessToken { get; internal set; }

        internal HttpClient Client { get; private set; }

        HttpClient IConnection.Client
        {
            get { return this.Client; }
        }

        string IConnection.BaseUrl
        {
            get { return this.BaseUrl; }
        }

        AuthenticationHeaderValue IConnection.Authorization
        {
            get { return this.AccessToken == null ? null : new AuthenticationHeaderValue("Bearer", this.AccessToken); }
        }

        internal string BaseUrl
        {
            get
            {
                return (this.AppSettings.UseHttps ? "https://" : "http://") + EverliveAppSettings.DefaultServiceUrl.TrimEnd('/')
                    + "/v1/" + Uri.EscapeDataString(this.AppSettings.ApiKey ?? string.Empty) + "/";
            }
        }

        public FluentClient WorkWith()
        {
            return new FluentClient(this);
        }
    }

    public class FluentClient
    {
        private readonly EverliveApp app;

        internal FluentClient(EverliveApp app)
        {
            this.app = app;
        }

        public DataFacade<T> Data<T>()
        {
            return new DataFacade<T>(this.app, typeof(T).Name, typeof(T));
        }

        /// <summary>Items of a type known only at run time.</summary>
        public DataFacade<object> Data(Type itemsType)
        {
            return new DataFacade<object>(this.app, itemsType.Name, itemsType);
        }

        /// <summary>Users of a type known only at run time.</summary>
        public UsersFacade<object> Users(Type userType)
        {
            return new UsersFacade<object>(this.app, userType);
        }

        public AuthenticationFacade Authentication()
        {
            return new AuthenticationFacade(this.app);
        }

        public FilesFacade Files()
        {
            return new FilesFacade(this.app);
        }
    }
}
