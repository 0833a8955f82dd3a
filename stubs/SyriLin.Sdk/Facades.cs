// Stand-in for the backend SDK's facades (SyriLin.Sdk.Core.Facades, .Facades.Write): create, read, update and delete of
// the items of one type, the users and their passwords, sign-in and files. Create and Update write the server's
// id and timestamps back into the items they sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SyriLin.Sdk.Core.Facades.Write;
using SyriLin.Sdk.Core.Handlers.Common;
using SyriLin.Sdk.Core.Model.Base;
using SyriLin.Sdk.Core.Model.Interfaces;
using SyriLin.Sdk.Core.Model.Result;
using SyriLin.Sdk.Core.Query;
using SyriLin.Sdk.Core.Serialization;

namespace SyriLin.Sdk.Core.Facades
{
    public class DataFacade<T>
    {
        internal readonly EverliveApp App;
        internal readonly string TypeName;
        internal readonly Type ItemType;

        internal DataFacade(EverliveApp app, string typeName, Type itemType)
        {
            this.App = app;
            this.TypeName = typeName;
            this.ItemType = itemType;
        }

        public Request<CreateResultItem> Create(T item)
        {
            return new Request<CreateResultItem>(this.App, "POST", this.TypeName, Request<T>.Serialize(item), r => Apply(item, r.ToObject<CreateResultItem>()));
        }

        public Request<IEnumerable<CreateResultItem>> Create(IEnumerable<T> items)
        {
            var list = items.ToList();
            return new Request<IEnumerable<CreateResultItem>>(this.App, "POST", this.TypeName, new JArray(list.Select(i => Request<T>.Serialize(i))),
                r => r.Select((result, index) => Apply(list[index], result.ToObject<CreateResultItem>())).ToList());
        }

        public Request<T> GetById(Guid id)
        {
            return new Request<T>(this.App, "GET", this.TypeName + "/" + id, null, r => (T)r.ToObject(this.ItemType, Json.Serializer));
        }

        public QueryRequest<T> GetAll()
        {
            return new QueryRequest<T>(this.App, this.TypeName, r => r.Select(i => (T)i.ToObject(this.ItemType, Json.Serializer)).ToList());
        }

        /// <summary>Sends the whole item; the answer's modification time is written back into it.</summary>
        public Request<DateTime> Update(IDataItem item)
        {
            return new Request<DateTime>(this.App, "PUT", this.TypeName + "/" + item.Id, Request<T>.Serialize(item), r => item.ModifiedAt = (DateTime)r["ModifiedAt"]);
        }

        public DeleteRequest Delete()
        {
            return new DeleteRequest(this.App, this.TypeName);
        }

        public Request<int> Delete(Guid id)
        {
            return new Request<int>(this.App, "DELETE", this.TypeName + "/" + id, null, r => (int)r);
        }

        private static CreateResultItem Apply(object item, CreateResultItem result)
        {
            var dataItem = item as IDataItem;
            if (dataItem != null)
            {
                dataItem.Id = result.Id;
                dataItem.CreatedAt = result.CreatedAt;
                dataItem.ModifiedAt = result.ModifiedAt;
                dataItem.CreatedBy = result.CreatedBy;
            }

            return result;
        }
    }

    public class UsersFacade<T> : DataFacade<T>
    {
        internal UsersFacade(EverliveApp app, Type userType)
            : base(app, "Users", userType)
        {
        }

        public Request<T> GetMe()
        {
            return new Request<T>(this.App, "GET", "Users/me", null, r => (T)r.ToObject(this.ItemType, Json.Serializer));
        }

        public Request<bool> ChangePassword(string username, string oldPassword, string newPassword)
        {
            return new Request<bool>(this.App, "POST", "Users/changepassword", new JObject { { "Username", username }, { "Password", oldPassword }, { "NewPassword", newPassword } }, r => (bool)r);
        }

        public Request<bool> ResetPassword(string email)
        {
            return new Request<bool>(this.App, "POST", "Users/resetpassword", new JObject { { "Email", email } }, r => (bool)r);
        }
    }

    public class AuthenticationFacade
    {
        private readonly EverliveApp app;

        internal AuthenticationFacade(EverliveApp app)
        {
            this.app = app;
        }

        public Request<string> Login(string username, string password)
        {
            return this.TokenRequest(new JObject { { "grant_type", "password" }, { "username", username }, { "password", password } });
        }

        /// <summary>Signs in with a token issued by an outside identity provider (e.g. "Facebook").</summary>
        public Request<string> LoginWithProvider(string provider, string token)
        {
            return this.TokenRequest(new JObject { { "grant_type", "identity" }, { "provider", provider }, { "token", token } });
        }

        public Request<bool> Logout()
        {
            return new Request<bool>(this.app, "POST", "oauth/logout", new JObject(), r =>
            {
                this.app.AccessToken = null;
                return true;
            });
        }

        private Request<string> TokenRequest(JObject body)
        {
            return new Request<string>(this.app, "POST", "oauth/token", body, r => this.app.AccessToken = (string)r["access_token"]);
        }
    }

    public class FilesFacade
    {
        private readonly EverliveApp app;

        internal FilesFacade(EverliveApp app)
        {
            this.app = app;
        }

        public Request<CreateResultItem> Upload(string fileName, string contentType, Stream content)
        {
            var buffer = new MemoryStream();
            content.CopyTo(buffer);
            var body = new JObject { { "Filename", fileName }, { "ContentType", contentType }, { "Base64", Convert.ToBase64String(buffer.ToArray()) } };
            return new Request<CreateResultItem>(this.app, "POST", "Files", body, r => r.ToObject<CreateResultItem>());
        }

        public Request<int> Delete(Guid fileId)
        {
            return new Request<int>(this.app, "DELETE", "Files/" + fileId, null, r => (int)r);
        }

        public string GetDownloadUrl(Guid fileId)
        {
            return this.app.BaseUrl + "Files/" + fileId + "/Download";
        }
    }
}

namespace SyriLin.Sdk.Core.Facades.Write
{
    /// <summary>Deletes the items of one type that match the conditions.</summary>
    public class DeleteRequest : Request<int>
    {
        internal DeleteRequest(EverliveApp app, string typeName)
            : base(app, "DELETE", typeName, null, r => (int)r)
        {
        }

        public DeleteRequest Where(Query.Definition.Filtering.Condition condition)
        {
            QueryRequest<object>.AddFilter(this.Headers, condition.ToFilter());
            return this;
        }
    }
}
