// Part of the cloud backend stand-in: the mobile service's tables (tables/{name}[/{id}] with $filter) and its
// provider sign-in (login/{provider}), which is a plain stand-in: it signs in one user per provider, created on first use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CloudBackend
{
    public partial class BackendServer
    {
        private readonly Dictionary<string, string> mobileUsers = new Dictionary<string, string>();

        private void HandleMobile(HttpListenerContext context, string[] path)
        {
            var method = context.Request.HttpMethod;
            if (path[0] == "login")
            {
                var token = Guid.NewGuid().ToString("N");
                string userId;
                if (!this.mobileUsers.TryGetValue(path[1].ToLowerInvariant(), out userId))
                {
                    this.mobileUsers[path[1].ToLowerInvariant()] = userId = Guid.NewGuid().ToString();
                }

                this.mobileUsers[token] = userId;
                Respond(context, 200, new JObject { { "user", new JObject { { "userId", userId } } }, { "authenticationToken", token } });
                return;
            }

            var table = this.Collection("tables/" + path[1]);
            var id = path.Length > 2 ? path[2] : null;
            var item = id == null ? null : table.FirstOrDefault(i => string.Equals((string)Field(i, "id"), id, StringComparison.OrdinalIgnoreCase));
            if (id != null && item == null)
            {
                Error(context, 404, 404, "The item does not exist.");
                return;
            }

            if (method == "GET")
            {
                var filterText = context.Request.QueryString["$filter"];
                var filter = string.IsNullOrEmpty(filterText) ? null : JsonQuery.ParseODataFilter(filterText);
                Respond(context, 200, item ?? (JToken)new JArray(table.Where(i => JsonQuery.Matches(i, filter))));
            }
            else if (method == "POST")
            {
                var record = (JObject)ReadBody(context);
                if (IsEmptyId(Field(record, "id"))) SetField(record, "id", Guid.NewGuid().ToString());
                string userId;
                if (IsEmptyId(Field(record, "createdBy")) && this.mobileUsers.TryGetValue(context.Request.Headers["X-ZUMO-AUTH"] ?? string.Empty, out userId))
                {
                    SetField(record, "createdBy", userId);
                }

                var stamp = this.Stamp();
                SetField(record, "createdAt", stamp);
                SetField(record, "updatedAt", stamp);
                table.Add(record);
                Respond(context, 201, record);
            }
            else if (method == "PATCH")
            {
                Merge(item, (JObject)ReadBody(context), "id", "createdAt", "createdBy");
                SetField(item, "updatedAt", this.Stamp());
                Respond(context, 200, item);
            }
            else if (method == "DELETE")
            {
                table.Remove(item);
                Respond(context, 200, item);
            }
        }
    }
}
