// Part of the cloud backend stand-in: the metadata service under v1/Metadata/ — the applications of an account (created
// in one of its workspaces with a server-made id, API key and master key; listed with the SDK's sorting) and the content
// types of an application, created with its master key. An application's API key then serves the data routes (v1/{apiKey}/).
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CloudBackend
{
    public partial class BackendServer
    {
        private void HandleMetadata(HttpListenerContext context, string[] path)
        {
            var method = context.Request.HttpMethod;
            var applications = this.Collection("Metadata/Applications");
            if (path.Length == 3 && path[2] == "Types" && method == "POST")
            {
                var app = applications.FirstOrDefault(a => string.Equals((string)a["Id"], path[1], StringComparison.OrdinalIgnoreCase));
                var authorization = context.Request.Headers["Authorization"];
                if (app == null)
                {
                    Error(context, 404, NotFound, "Application not found.");
                }
                else if (authorization != "MasterKey " + (string)app["APIMasterKey"])
                {
                    Error(context, 401, Unauthorized, "The master key of the application is required.");
                }
                else
                {
                    var type = this.NewRecord((JObject)ReadBody(context), null);
                    type["ApplicationId"] = app["Id"];
                    this.Collection("Metadata/Types").Add(type);
                    Respond(context, 201, Wrap(SystemFields(type)));
                }

                return;
            }

            var account = this.TokenAccount(context);
            if (account == null)
            {
                Error(context, 401, Unauthorized, "Not signed in.");
            }
            else if (path.Length == 1 && method == "GET")
            {
                var own = applications.Where(a => (string)a["AccountId"] == account).ToList();
                var sort = context.Request.Headers["X-Everlive-Sort"];
                Respond(context, 200, new JObject { { "Result", new JArray(JsonQuery.Sort(own, sort == null ? null : JObject.Parse(sort))) }, { "Count", own.Count } });
            }
            else if (path.Length == 3 && path[0] == "Accounts" && path[2] == "Applications" && method == "POST")
            {
                var workspace = context.Request.QueryString["workspaceId"];
                if (path[1] != account)
                {
                    Error(context, 403, 403, "Not your account.");
                }
                else if (!this.Collection("Platform/Workspaces").Any(w => (string)w["id"] == workspace && (string)w["accountId"] == account))
                {
                    Error(context, 404, NotFound, "Workspace not found.");
                }
                else
                {
                    var body = (JObject)ReadBody(context);
                    var app = this.NewRecord(new JObject { { "Name", body["Name"] }, { "Description", body["Description"] }, { "IsSample", body["IsSample"] } }, null);
                    app["APIKey"] = Guid.NewGuid().ToString("N");
                    app["APIMasterKey"] = Guid.NewGuid().ToString("N");
                    app["AccountId"] = account;
                    app["WorkspaceId"] = workspace;
                    applications.Add(app);
                    Respond(context, 201, Wrap(app));
                }
            }
            else
            {
                Error(context, 404, NotFound, "Not found");
            }
        }
    }
}
