// Stands in for the identity service and the platform's account service that the cloud project wizards (010) sign in
// through. The identity part is a sign-in service, a plain stand-in sharing the accounts part's users: an unknown user
// name is enrolled with the password it first signs in with; the client credentials are not checked. The platform part
// (the token's account, its workspaces) does the real work on the backend's collections.
using System;
using System.Linq;
using System.Net;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CloudBackend
{
    public partial class BackendServer
    {
        /// <summary>Password grant: POST form grant_type=password, username, password.</summary>
        public const string IdentityTokenPath = "/v2/oauth/telerik/token";

        private bool TryHandlePlatform(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            var method = context.Request.HttpMethod;
            if (path == IdentityTokenPath && method == "POST")
            {
                this.IssueIdentityToken(context);
                return true;
            }

            if (!path.StartsWith("/api/", StringComparison.Ordinal))
            {
                return false;
            }

            var account = this.TokenAccount(context);
            var parts = path.Split('/');
            if (account == null)
            {
                Respond(context, 401, new JObject { { "message", "Not signed in." } });
            }
            else if (path == "/api/accounts/default" && method == "GET")
            {
                Respond(context, 200, new JObject { { "id", account } });
            }
            else if (parts.Length == 6 && path.StartsWith("/api/v1/accounts/", StringComparison.Ordinal) && parts[5] == "workspaces" && method == "GET")
            {
                lock (this.sync)
                {
                    if (parts[4] != account) Respond(context, 403, new JObject { { "message", "Not your account." } });
                    else Respond(context, 200, new JArray(this.Collection("Platform/Workspaces").Where(w => (string)w["accountId"] == account)));
                }
            }
            else if (path == "/api/v1/workspaces" && method == "POST")
            {
                var workspace = (JObject)ReadBody(context);
                lock (this.sync)
                {
                    if ((string)workspace["accountId"] != account || string.IsNullOrEmpty((string)workspace["name"]))
                    {
                        Respond(context, 403, new JObject { { "message", "A workspace needs a name and your account." } });
                        return true;
                    }

                    workspace["id"] = Guid.NewGuid().ToString();
                    this.Collection("Platform/Workspaces").Add(workspace);
                    Respond(context, 201, workspace);
                }
            }
            else
            {
                Respond(context, 404, new JObject { { "message", "Not found" } });
            }

            return true;
        }

        private void IssueIdentityToken(HttpListenerContext context)
        {
            string body;
            using (var reader = new System.IO.StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }

            var form = HttpUtility.ParseQueryString(body);
            string user = form["username"], password = form["password"];
            if (form["grant_type"] != "password" || string.IsNullOrEmpty(user) || password == null)
            {
                Respond(context, 400, new JObject { { "error", "invalid_request" } });
                return;
            }

            if (this.accountsByUser.GetOrAdd(user, name => new[] { password, Guid.NewGuid().ToString("N") })[0] != password)
            {
                Respond(context, 400, new JObject { { "error", "invalid_grant" }, { "error_description", "Invalid user name or password" } });
                return;
            }

            var token = Guid.NewGuid().ToString("N");
            this.accountsTokens[token] = user;
            Respond(context, 200, new JObject { { "access_token", token }, { "token_type", "bearer" }, { "expires_in", "3600" } });
        }

        /// <summary>The account id of the identity token sent as "Bearer TOKEN"; null without a known token.</summary>
        private string TokenAccount(HttpListenerContext context)
        {
            string user;
            return this.accountsTokens.TryGetValue(Token(context) ?? string.Empty, out user) ? this.accountsByUser[user][1] : null;
        }
    }
}
