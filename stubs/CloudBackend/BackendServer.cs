// Stand-in for the cloud backend service: an HttpListener on 127.0.0.1 that keeps every collection in memory.
// Routes: v1/{apiKey}/... (the data SDK's REST surface), v1/Metadata/... (applications and their types), tables/... and
// login/... (the mobile service), the accounts endpoint (Accounts/BackendServer.Accounts.cs), the identity and platform
// services (Accounts/BackendServer.Platform.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudBackend
{
    public partial class BackendServer : IDisposable
    {
        /// <summary>
        /// Requests are handled one at a time under a single lock. Every collection, id and
        /// timestamp lives only in this process's memory, so all stored data is gone once the
        /// server stops.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Dictionary<string, List<JObject>> collections = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private DateTime lastStamp = DateTime.MinValue;

        public BackendServer(int port)
        {
            this.BaseAddress = "http://127.0.0.1:" + port + "/";
            this.listener.Prefixes.Add(this.BaseAddress);
        }

        public string BaseAddress { get; private set; }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (this.listener.IsListening)
            {
                this.listener.Stop();
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        private void Listen()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => this.Dispatch(context));
            }
        }

        private void Dispatch(HttpListenerContext context)
        {
            try
            {
                if (TryHandleAccounts(context) || this.TryHandlePlatform(context)) return;

                var path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                lock (this.sync)
                {
                    if (path.Length >= 3 && path[0] == "v1" && path[1] == "Metadata")
                    {
                        this.HandleMetadata(context, path.Skip(2).ToArray());
                    }
                    else if (path.Length >= 3 && path[0] == "v1")
                    {
                        this.HandleData(context, path[1], path.Skip(2).ToArray());
                    }
                    else if (path.Length >= 2 && (path[0] == "tables" || path[0] == "login"))
                    {
                        this.HandleMobile(context, path);
                    }
                    else
                    {
                        Error(context, 404, 404, "Not found");
                    }
                }
            }
            catch (Exception e)
            {
                Error(context, 500, 500, e.Message);
            }
        }

        private List<JObject> Collection(string name)
        {
            List<JObject> list;
            if (!this.collections.TryGetValue(name, out list))
            {
                this.collections[name] = list = new List<JObject>();
            }

            return list;
        }

        /// <summary>Server time, strictly increasing so that "modified after" queries never miss a change.</summary>
        private DateTime Stamp()
        {
            var now = DateTime.UtcNow;
            this.lastStamp = now > this.lastStamp ? now : this.lastStamp.AddTicks(1);
            return this.lastStamp;
        }

        private static JToken ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
            }
        }

        private static JToken Field(JObject item, string name)
        {
            return item.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private static void SetField(JObject item, string name, JToken value)
        {
            var existing = item.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                existing.Value = value;
            }
            else
            {
                item[name] = value;
            }
        }

        private static bool IsEmptyId(JToken value)
        {
            Guid id;
            return value == null || value.Type == JTokenType.Null || string.IsNullOrEmpty((string)value) || (Guid.TryParse((string)value, out id) && id == Guid.Empty);
        }

        private static void Merge(JObject target, JObject changes, params string[] keep)
        {
            foreach (var property in changes.Properties())
            {
                if (!keep.Any(k => string.Equals(k, property.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    SetField(target, property.Name, property.Value);
                }
            }
        }

        private static void Respond(HttpListenerContext context, int status, JToken body)
        {
            var bytes = Encoding.UTF8.GetBytes(body == null ? string.Empty : body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void Error(HttpListenerContext context, int status, int code, string message)
        {
            Respond(context, status, new JObject { { "message", message }, { "errorCode", code } });
        }
    }
}
