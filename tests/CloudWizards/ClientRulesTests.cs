/*
 * Checks two HTTP helpers over real sockets: the ToQueryString extension on NameValueCollection,
 * and HttpWebClient.Request, which resolves relative addresses against the previous request, keeps
 * cookies per host and turns a refused connection into a status code. Most tests run a private
 * EchoServer whose reply is the request's path and query, a space and the request's Cookie header.
 * The body therefore shows exactly what the client sent.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Telerik.EverliveWizards;
using Xunit;

namespace DeveloperTools.Tests.CloudWizards
{
    /// <summary>The cloud wizards' HTTP helpers: the query string builder and HttpWebClient's address and cookie rules.</summary>
    public class ClientRulesTests
    {
        [Fact]
        public void QueryStringEncodesValuesAndRepeatsKeys()
        {
            // Add on an existing key appends a value under that key, so grant_type holds password
            // and x, ahead of the second key.
            var values = new NameValueCollection { { "grant_type", "password" }, { "user name", "a&b c" } };
            values.Add("grant_type", "x");

            // Each value of a repeated key becomes its own pair. Values are URL-encoded (& as %26,
            // space as +), while the space in the key stays as it is. The default adds a leading
            // ?, and false leaves it out.
            Assert.Equal("?grant_type=password&grant_type=x&user name=a%26b+c", values.ToQueryString());
            Assert.Equal("grant_type=password&grant_type=x&user name=a%26b+c", values.ToQueryString(false));
            Assert.Equal(string.Empty, new NameValueCollection().ToQueryString());
            // Empty and null both give an empty string without ?. Calling it on null is possible
            // because ToQueryString is an extension method.
            Assert.Equal(string.Empty, ((NameValueCollection)null).ToQueryString());
        }

        [Fact]
        public void RelativeAddressesFollowThePreviousRequest()
        {
            using (var server = new EchoServer())
            {
                var client = new HttpWebClient();
                string body;
                WebHeaderCollection headers;

                // A fresh client has no previous request to resolve a relative address against, so
                // the call throws.
                Assert.Throws<UriFormatException>(() => client.Request(null, "first", out body, out headers));
                Assert.Equal(HttpStatusCode.OK, client.Request(null, server.Root + "/a/b/first", out body, out headers));
                // Resolved against /a/b/first, this replaces only the last segment and keeps the
                // query. No cookie is sent, hence the trailing space the assertion expects.
                client.Request(null, "second?x=1", out body, out headers);
                Assert.StartsWith("/a/b/second?x=1 ", body);
                // The base is now /a/b/second?x=1, so .. climbs from /a/b/ to /a/.
                client.Request(null, "../third", out body, out headers);
                Assert.StartsWith("/a/third ", body);
            }
        }

        [Fact]
        public void CookiesGoBackToTheSameHostOnly()
        {
            using (var server = new EchoServer())
            {
                var client = new HttpWebClient();
                string body;
                WebHeaderCollection headers;

                client.Request(null, server.Root + "/set?session=1", out body, out headers);
                client.Request(null, server.Root + "/set?session=2", out body, out headers);
                client.Request(null, server.Root + "/echo", out body, out headers);
                // Both responses set the same cookie name with path /. One entry remains, holding
                // the later value, and only that value is sent.
                Assert.Single(client.Cookies);
                Assert.Contains("session=2", body);
                Assert.DoesNotContain("session=1", body);

                // This reaches the same server and port under the other host name the listener
                // accepts. No cookie is sent, so the body is the path and an empty cookie part.
                client.Request(null, server.Root.Replace("127.0.0.1", "localhost") + "/echo", out body, out headers);
                Assert.Equal("/echo ", body);
            }
        }

        [Fact]
        public void NoAnswerCountsAsServerError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 makes the OS pick a free port. Stopping the listener at once leaves nothing
            // there, so the connection is refused.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string body;
            WebHeaderCollection headers;

            // A refused connection yields InternalServerError rather than an exception, with an
            // empty body and null headers. The last call checks the same for a POST with a body.
            Assert.Equal(HttpStatusCode.InternalServerError, new HttpWebClient().Request(null, "http://127.0.0.1:" + port + "/", out body, out headers));
            Assert.Equal(string.Empty, body);
            Assert.Null(headers);
            Assert.Equal(HttpStatusCode.InternalServerError, new HttpWebClient().Request(null, "http://127.0.0.1:" + port + "/", out body, out headers, new byte[] { 1 }, "POST"));
        }

        /// <summary>Answers "PATH COOKIES"; /set?name=value also sets that cookie.</summary>
        private class EchoServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public EchoServer()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                this.Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                this.listener.Prefixes.Add(this.Root + "/");
                // The second prefix lets the cookie test reach this server under another host
                // name.
                this.listener.Prefixes.Add(this.Root.Replace("127.0.0.1", "localhost") + "/");
                this.listener.Start();
                new Thread(this.Serve) { IsBackground = true }.Start();
            }

            public string Root { get; private set; }

            public void Dispose()
            {
                // Closing makes the blocked GetContext throw, which returns from the Serve loop.
                this.listener.Close();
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

                    var request = context.Request;
                    if (request.Url.AbsolutePath == "/set")
                    {
                        var pair = request.Url.Query.TrimStart('?').Split('=');
                        // The query is split at '=' into name and value. path=/ makes the client
                        // send the cookie to /echo as well.
                        context.Response.AppendHeader("Set-Cookie", pair[0] + "=" + pair[1] + "; path=/");
                    }

                    var bytes = Encoding.UTF8.GetBytes(request.Url.PathAndQuery + " " + request.Headers["Cookie"]);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
        }
    }
}
