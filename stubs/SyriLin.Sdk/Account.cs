// Stand-in for the backend SDK's account client (SyriLin.Sdk.Core, .Model.System.Metadata): an account speaks to the
// backend's metadata service at its own ServiceUrl with its own authorization (a sign-in token or an application's master
// key), read from AccountConnectionSettings each time a request is sent: it lists the account's applications and creates
// content types in one application.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using SyriLin.Sdk.Core.Handlers.Common;
using SyriLin.Sdk.Core.Model.Result;
using SyriLin.Sdk.Core.Model.System.Metadata;
using SyriLin.Sdk.Core.Query;

namespace SyriLin.Sdk.Core
{
    public enum AuthorizationStrategy
    {
        /// <summary>AuthorizationData is a token of the identity service, sent as "Bearer TOKEN".</summary>
        Tfis,

        /// <summary>AuthorizationData is an application's master key, sent as "MasterKey KEY".</summary>
        Header
    }

    public class EverliveAccountSettings
    {
        public AuthorizationStrategy AuthorizationStrategy { get; set; }

        public string AuthorizationData { get; set; }

        /// <summary>Host (and port) of the backend service.</summary>
        public string ServiceUrl { get; set; }

        public bool UseHttps { get; set; }
    }

    public class EverliveAccount : IConnection
    {
        private readonly HttpClient client = new HttpClient();

        public EverliveAccount(EverliveAccountSettings settings)
        {
            this.AccountConnectionSettings = settings;
        }

        public EverliveAccountSettings AccountConnectionSettings { get; private set; }

        HttpClient IConnection.Client
        {
            get { return this.client; }
        }

        string IConnection.BaseUrl
        {
            get { return (this.AccountConnectionSettings.UseHttps ? "https://" : "http://") + this.AccountConnectionSettings.ServiceUrl.TrimEnd('/') + "/v1/Metadata/"; }
        }

        AuthenticationHeaderValue IConnection.Authorization
        {
            get
            {
                var settings = this.AccountConnectionSettings;
                return new AuthenticationHeaderValue(settings.AuthorizationStrategy == AuthorizationStrategy.Tfis ? "Bearer" : "MasterKey", settings.AuthorizationData);
            }
        }

        public AccountFluentClient WorkWith()
        {
            return new AccountFluentClient(this);
        }
    }

    public class AccountFluentClient
    {
        private readonly EverliveAccount account;

        internal AccountFluentClient(EverliveAccount account)
        {
            this.account = account;
        }

        public ApplicationsFacade Applications()
        {
            return new ApplicationsFacade(this.account);
        }

        public ApplicationFacade Application(Guid id)
        {
            return new ApplicationFacade(this.account, id);
        }
    }

    public class ApplicationsFacade
    {
        private readonly EverliveAccount account;

        internal ApplicationsFacade(EverliveAccount account)
        {
            this.account = account;
        }

        /// <summary>The applications of the account the authorization belongs to.</summary>
        public QueryRequest<Application> GetAll()
        {
            return new QueryRequest<Application>(this.account, "Applications", r => r.ToObject<List<Application>>());
        }
    }

    public class ApplicationFacade
    {
        private readonly EverliveAccount account;
        private readonly Guid id;

        internal ApplicationFacade(EverliveAccount account, Guid id)
        {
            this.account = account;
            this.id = id;
        }

        public TypesFacade Types()
        {
            return new TypesFacade(this.account, this.id);
        }
    }

    public class TypesFacade
    {
        private readonly EverliveAccount account;
        private readonly Guid applicationId;

        internal TypesFacade(EverliveAccount account, Guid applicationId)
        {
            this.account = account;
            this.applicationId = applicationId;
        }

        public Request<CreateResultItem> Create(ContentType type)
        {
            return new Request<CreateResultItem>(this.account, "POST", "Applications/" + this.applicationId + "/Types", Request<ContentType>.Serialize(type), r => r.ToObject<CreateResultItem>());
        }
    }
}

namespace SyriLin.Sdk.Core.Model.System.Metadata
{
    public class Application
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string APIKey { get; set; }

        public string APIMasterKey { get; set; }

        public bool IsSample { get; set; }

        public DateTime CreatedAt { get; set; }
    }

    /// <summary>A type of items in an application, e.g. the "Tasks" data type.</summary>
    public class ContentType
    {
        public string Title { get; set; }

        public string Name { get; set; }

        public ObjectKind Kind { get; set; }
    }

    public enum ObjectKind
    {
        Data
    }
}

namespace SyriLin.Sdk.Core.Result
{
    /// <summary>A backend answer's body: {"Result": ...}.</summary>
    public class ResultHolder<T>
    {
        public T Result { get; set; }
    }
}
