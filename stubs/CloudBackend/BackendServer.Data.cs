// Part of the cloud backend stand-in: the data SDK's REST surface under v1/{apiKey}/ — items of any type, users and
// their tokens, files. Every collection is kept per API key. Filters, sorting and field lists come in the
// X-Everlive-Filter / -Sort / -Fields / -Take headers as JSON; answers are wrapped in {"Result": ...}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CloudBackend
{
    public partial class BackendServer
    {
        private const int UserExists = 201, InvalidCredentials = 205, NotFound = 404, Unauthorized = 401;
        private readonly Dictionary<string, JObject> accessTokens = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        private void HandleData(HttpListenerContext context, string apiKey, string[] path)
        {
            var method = context.Request.HttpMethod;
            var users = this.Collection(apiKey + "/Users");
            var user = this.CurrentUser(context);
            var body = method == "GET" || method == "DELETE" ? null : ReadBody(context);
            var route = string.Join("/", path);

            if (route == "oauth/token")
            {
                var data = (JObject)body;
                JObject found;
                if ((string)data["grant_type"] == "identity")
                {
                    // Sign-in with an outside identity provider is a plain stand-in: any non-empty token signs in the
                    // user recorded for that provider and token, who is created on first use.
                    if (string.IsNullOrEmpty((string)data["token"]))
                    {
                        Error(context, 400, InvalidCredentials, "Invalid identity token.");
                        return;
                    }

                    var identity = (string)data["provider"] + ":" + (string)data["token"];
                    found = users.FirstOrDefault(u => (string)u["Identity"] == identity);
                    if (found == null)
                    {
                        found = this.NewRecord(new JObject { { "Username", identity }, { "Identity", identity } }, null);
                        users.Add(found);
                    }
                }
                else
                {
                    found = users.FirstOrDefault(u => string.Equals((string)u["Username"], (string)data["username"], StringComparison.OrdinalIgnoreCase)
                        && (string)u["Password"] == (string)data["password"]);
                    if (found == null)
                    {
                        Error(context, 400, InvalidCredentials, "Invalid username or password.");
                        return;
                    }
                }

                var token = Guid.NewGuid().ToString("N");
                this.accessTokens[token] = found;
                Respond(context, 200, Wrap(new JObject { { "access_token", token }, { "principal_id", found["Id"] }, { "token_type", "bearer" } }));
            }
            else if (route == "oauth/logout")
            {
                this.accessTokens.Remove(Token(context) ?? string.Empty);
                Respond(context, 200, Wrap(true));
            }
            else if (path[0] == "Users" && method == "POST" && path.Length == 1)
            {
                var data = (JObject)body;
                if (string.IsNullOrEmpty((string)data["Username"]) || string.IsNullOrEmpty((string)data["Password"]))
                {
                    Error(context, 400, 400, "Username and password are required.");
                }
                else if (users.Any(u => string.Equals((string)u["Username"], (string)data["Username"], StringComparison.OrdinalIgnoreCase)))
                {
                    Error(context, 400, UserExists, "A user with this username already exists.");
                }
                else
                {
                    var record = this.NewRecord(data, null);
                    users.Add(record);
                    Respond(context, 200, Wrap(SystemFields(record)));
                }
            }
            else if (route == "Users/me")
            {
                if (user == null) Error(context, 401, Unauthorized, "Not logged in.");
                else Respond(context, 200, Wrap(WithoutPassword(user)));
            }
            else if (route == "Users/changepassword")
            {
                var data = (JObject)body;
                var target = users.FirstOrDefault(u => string.Equals((string)u["Username"], (string)data["Username"], StringComparison.OrdinalIgnoreCase));
                if (target == null || (string)target["Password"] != (string)data["Password"])
                {
                    Error(context, 400, InvalidCredentials, "Invalid username or password.");
                    return;
                }

                target["Password"] = data["NewPassword"];
                target["ModifiedAt"] = this.Stamp();
                Respond(context, 200, Wrap(true));
            }
            else if (route == "Users/resetpassword")
            {
                // Mail is not sent by this stand-in: the request is recorded on the user.
                var target = users.FirstOrDefault(u => string.Equals((string)u["Email"], (string)((JObject)body)["Email"], StringComparison.OrdinalIgnoreCase));
                if (target == null)
                {
                    Error(context, 404, NotFound, "No user with this e-mail.");
                    return;
                }

                target["PasswordResetRequestedAt"] = this.Stamp();
                Respond(context, 200, Wrap(true));
            }
            else if (path[0] == "Files")
            {
                this.HandleFiles(context, apiKey, path, method, (JObject)body);
            }
            else
            {
                this.HandleItems(context, this.Collection(apiKey + "/" + path[0]), path.Length > 1 ? path[1] : null, method, body, user, path[0] == "Users");
            }
        }

        private void HandleItems(HttpListenerContext context, List<JObject> items, string id, string method, JToken body, JObject user, bool isUsers)
        {
            var request = context.Request;
            Func<string, JObject> header = name => request.Headers[name] == null ? null : JObject.Parse(request.Headers[name]);
            var filter = id != null ? new JObject { { "Id", id } } : header("X-Everlive-Filter");
            var matching = items.Where(i => JsonQuery.Matches(i, filter)).ToList();
            Func<JObject, JObject> output = i => isUsers ? WithoutPassword(i) : i;

            if (method == "GET")
            {
                if (id != null)
                {
                    if (matching.Count == 0) Error(context, 404, NotFound, "Item not found.");
                    else Respond(context, 200, Wrap(output(matching[0])));
                    return;
                }

                IEnumerable<JObject> result = JsonQuery.Sort(matching, header("X-Everlive-Sort"));
                if (request.Headers["X-Everlive-Take"] != null) result = result.Take(int.Parse(request.Headers["X-Everlive-Take"]));
                var fields = header("X-Everlive-Fields");
                Respond(context, 200, new JObject { { "Result", new JArray(result.Select(i => JsonQuery.Project(output(i), fields))) }, { "Count", matching.Count } });
            }
            else if (method == "POST")
            {
                var created = (body is JArray ? body.Children<JObject>().ToList() : new List<JObject> { (JObject)body }).Select(b => this.NewRecord(b, user)).ToList();
                items.AddRange(created);
                Respond(context, 200, Wrap(body is JArray ? (JToken)new JArray(created.Select(SystemFields)) : SystemFields(created[0])));
            }
            else if (method == "PUT")
            {
                if (matching.Count == 0)
                {
                    Error(context, 404, NotFound, "Item not found.");
                    return;
                }

                var stamp = this.Stamp();
                foreach (var item in matching)
                {
                    Merge(item, (JObject)body, "Id", "CreatedAt", "CreatedBy", "Password");
                    item["ModifiedAt"] = stamp;
                    item["ModifiedBy"] = user == null ? Guid.Empty.ToString() : (string)user["Id"];
                }

                Respond(context, 200, Wrap(new JObject { { "ModifiedAt", stamp } }));
            }
            else if (method == "DELETE")
            {
                items.RemoveAll(matching.Contains);
                Respond(context, 200, Wrap(matching.Count));
            }
        }

        private void HandleFiles(HttpListenerContext context, string apiKey, string[] path, string method, JObject body)
        {
            var records = this.Collection(apiKey + "/Files");
            if (method == "POST")
            {
                var record = this.NewRecord(new JObject { { "Filename", body["Filename"] }, { "ContentType", body["ContentType"] } }, this.CurrentUser(context));
                // The file's bytes live only in this in-memory dictionary, keyed by the record's
                // Id, and are lost when the server stops, unlike the hosted service, which keeps
                // uploaded files.
                this.files[(string)record["Id"]] = Convert.FromBase64String((string)body["Base64"]);
                records.Add(record);
                Respond(context, 200, Wrap(SystemFields(record)));
                return;
            }

            byte[] content;
            if (path.Length < 2 || !this.files.TryGetValue(path[1].ToLowerInvariant(), out content))
            {
                Error(context, 404, NotFound, "File not found.");
            }
            else if (method == "DELETE")
            {
                this.files.Remove(path[1].ToLowerInvariant());
                records.RemoveAll(r => (string)r["Id"] == path[1].ToLowerInvariant());
                Respond(context, 200, Wrap(1));
            }
            else
            {
                context.Response.ContentType = (string)records.First(r => (string)r["Id"] == path[1].ToLowerInvariant())["ContentType"];
                context.Response.OutputStream.Write(content, 0, content.Length);
                context.Response.Close();
            }
        }

        private JObject NewRecord(JObject data, JObject user)
        {
            var record = (JObject)data.DeepClone();
            var stamp = this.Stamp();
            if (IsEmptyId(Field(record, "Id"))) SetField(record, "Id", Guid.NewGuid().ToString());
            var owner = user == null ? Guid.Empty.ToString() : (string)user["Id"];
            SetField(record, "CreatedAt", stamp);
            SetField(record, "ModifiedAt", stamp);
            SetField(record, "CreatedBy", owner);
            SetField(record, "ModifiedBy", owner);
            return record;
        }

        private JObject CurrentUser(HttpListenerContext context)
        {
            JObject user;
            return this.accessTokens.TryGetValue(Token(context) ?? string.Empty, out user) ? user : null;
        }

        private static string Token(HttpListenerContext context)
        {
            var header = context.Request.Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        private static JObject SystemFields(JObject record)
        {
            return new JObject { { "Id", record["Id"] }, { "CreatedAt", record["CreatedAt"] }, { "ModifiedAt", record["ModifiedAt"] }, { "CreatedBy", record["CreatedBy"] } };
        }

        private static JObject WithoutPassword(JObject user)
        {
            var copy = (JObject)user.DeepClone();
            copy.Remove("Password");
            return copy;
        }

        private static JObject Wrap(JToken result)
        {
            return new JObject { { "Result", result } };
        }
    }
}
