// Stands in for the accounts endpoint and the WRAP identity service that the account client
// (016/017, EverliveAccountManager and TfisManager) talks to. A sign-in service: a plain stand-in.
// An unknown user name is enrolled with the password it first signs in with and gets a new account
// key; later sign-ins must give that password.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace CloudBackend
{
    public partial class BackendServer
    {
        /// <summary>The accounts endpoint: GET answers 401 with a WRAP challenge unless a token is sent.</summary>
        public const string AccountsInfoPath = "/accounts";

        /// <summary>The WRAP identity service: POST wrap_username, wrap_password, wrap_client_id.</summary>
        public const string AccountsIdentityPath = "/accounts/wrap";

        private const string AccountsTokenPrefix = "WRAP access_token=\"";

        // user name -> { password, account key }
        private readonly ConcurrentDictionary<string, string[]> accountsByUser = new ConcurrentDictionary<string, string[]>();

        // access token -> user name
        private readonly ConcurrentDictionary<string, string> accountsTokens = new ConcurrentDictionary<string, string>();

        private bool TryHandleAccounts(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (string.Equals(path, AccountsInfoPath, StringComparison.OrdinalIgnoreCase))
            {
                this.AccountsAnswerInfo(context);
            }
            else if (string.Equals(path, AccountsIdentityPath, StringComparison.OrdinalIgnoreCase))
            {
                this.AccountsIssueToken(context);
            }
            else
            {
                return false;
            }

            return true;
        }

        private void AccountsAnswerInfo(HttpListenerContext context)
        {
            string user = null;
            string authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            if (authorization.StartsWith(AccountsTokenPrefix, StringComparison.Ordinal) && authorization.EndsWith("\"", StringComparison.Ordinal))
            {
                string token = authorization.Substring(AccountsTokenPrefix.Length, authorization.Length - AccountsTokenPrefix.Length - 1);
                this.accountsTokens.TryGetValue(token, out user);
            }

            if (user == null)
            {
                string root = context.Request.Url.GetLeftPart(UriPartial.Authority);
                context.Response.AddHeader("WWW-Authenticate", string.Format("WRAP realm=\"{0}{1}\", issuer=\"{0}{2}\"", root, AccountsInfoPath, AccountsIdentityPath));
                AccountsReply(context, 401, "Unauthorized", string.Empty, "text/plain");
                return;
            }

            AccountsReply(context, 200, "OK", "{\"AccountKey\":\"" + this.accountsByUser[user][1] + "\"}", "application/json");
        }

        private void AccountsIssueToken(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    form[parts[0]] = WebUtility.UrlDecode(parts[1]);
                }
            }

            string user, password;
            if (context.Request.HttpMethod != "POST" || !form.TryGetValue("wrap_username", out user) || !form.TryGetValue("wrap_password", out password) || user.Length == 0)
            {
                AccountsReply(context, 400, "Bad Request", string.Empty, "text/plain");
                return;
            }

            string[] account = this.accountsByUser.GetOrAdd(user, name => new[] { password, Guid.NewGuid().ToString("N") });
            if (account[0] != password)
            {
                AccountsReply(context, 401, "Invalid user name or password", string.Empty, "text/plain");
                return;
            }

            string accessToken = Guid.NewGuid().ToString("N");
            this.accountsTokens[accessToken] = user;
            // The token is announced as lasting 3600 seconds, but this stub stores no expiry time,
            // so the token stays valid in accountsTokens for as long as the server runs; under
            // WRAP, the client must treat it as expired once that time has passed.
            AccountsReply(context, 200, "OK", "wrap_access_token=" + accessToken + "&wrap_access_token_expires_in=3600", "application/x-www-form-urlencoded");
        }

        private static void AccountsReply(HttpListenerContext context, int status, string description, string body, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.StatusDescription = description;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
