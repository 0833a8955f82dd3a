// Stand-in for the online update service that the extension framework's update check asks (Telerik.VSX.Helpers.UpdateChecker):
// an HttpListener on 127.0.0.1 at the port its caller sets. It keeps the versions published per product code and answers
// GET /latest?product=<code> with the newest of them as text (404 when the product has none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UpdateService
{
    /// <summary>
    /// A background thread answers one request at a time while Publish may run on other threads, so
    /// both share the releases table under its lock. Dispose closes the listener, which makes the
    /// blocked GetContext throw and ends that thread. Max compares Version values, so 1.10 outranks
    /// 1.9.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, List<Version>> releases = new Dictionary<string, List<Version>>(StringComparer.OrdinalIgnoreCase);

        public UpdateServer(int port)
        {
            this.Uri = new Uri("http://127.0.0.1:" + port + "/");
            this.listener.Prefixes.Add(this.Uri.ToString());
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true, Name = "UpdateServer" }.Start();
        }

        public Uri Uri { get; private set; }

        /// <summary>Publishes a release of the product.</summary>
        public void Publish(string productCode, Version version)
        {
            lock (this.releases)
            {
                List<Version> versions;
                if (!this.releases.TryGetValue(productCode, out versions))
                {
                    this.releases[productCode] = versions = new List<Version>();
                }

                versions.Add(version);
            }
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private Version Latest(string productCode)
        {
            lock (this.releases)
            {
                List<Version> versions;
                return productCode != null && this.releases.TryGetValue(productCode, out versions) ? versions.Max() : null;
            }
        }

        private void Serve()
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

                Version latest = context.Request.Url.AbsolutePath == "/latest" ? this.Latest(context.Request.QueryString["product"]) : null;
                if (latest == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    byte[] reply = Encoding.UTF8.GetBytes(latest.ToString());
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }

                context.Response.Close();
            }
        }
    }
}
