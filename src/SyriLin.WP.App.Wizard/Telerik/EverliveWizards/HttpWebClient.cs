/*
 * Thin synchronous wrapper over HttpWebRequest. An instance remembers the last request URI and a
 * list of cookies across calls, so a relative URL resolves against the previous request and
 * cookies from earlier responses are sent back to the same host. Request does not throw for HTTP
 * error statuses: an error response's status, headers and body are returned as usual. A failure
 * with no response at all becomes InternalServerError with an empty body.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;

namespace Telerik.EverliveWizards
{
    internal class HttpWebClient
    {
        /// <summary>
        /// The same list backs the Cookies property. Request both reads it to send cookies and
        /// updates it from responses.
        /// </summary>
        internal readonly IList<Cookie> cookies = new List<Cookie>();
        private readonly NameValueCollection requestHeaders = new NameValueCollection();
        /// <summary>
        /// The URI of the most recent request, used as the base when a later call passes a relative
        /// URL.
        /// </summary>
        private Uri baseUri;

        public virtual IList<Cookie> Cookies
        {
            get { return this.cookies; }
        }

        public virtual NameValueCollection RequestHeaders
        {
            get
            {
                return this.requestHeaders;
            }
        }

        public virtual HttpStatusCode Request(string authorizationHeader, string url, out string responseBody, out WebHeaderCollection responseHeaders, byte[] data = null, string httpMethod = "GET", string contentType = "", string contentLength = "", string accept = null)
        {
            Uri newBaseUri;
            try
            {
                // An absolute URL replaces the base outright. A relative one makes this
                // constructor throw UriFormatException, which is handled below.
                newBaseUri = new Uri(url);
            }
            catch (UriFormatException)
            {
                if (this.baseUri == null)
                {
                    // A relative URL on the first call has nothing to resolve against, so the
                    // exception propagates.
                    throw;
                }
                newBaseUri = new Uri(this.baseUri, url);
            }

            // Need to save relative requests.
            this.baseUri = newBaseUri;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.baseUri);
            // Redirects are not followed, so a 3xx status comes back to the caller as the result
            // instead of the target's response.
            request.AllowAutoRedirect = false;
            request.Method = httpMethod;
            request.ContentType = contentType;

            if (!string.IsNullOrEmpty(contentLength))
            {
				// A non-numeric contentLength throws FormatException before anything is sent.
				request.ContentLength = long.Parse(contentLength);
            }

            if (accept != null)
            {
                request.Accept = accept;
            }

            // A fresh container is used for each request, so only cookies from the list below are
            // sent.
            request.CookieContainer = new CookieContainer();

            request.Headers[HttpRequestHeader.Authorization] = authorizationHeader;
            request.Headers[HttpRequestHeader.CacheControl] = "no-cache";

            // Copy cookies to the CookieContainer
            if (this.cookies != null)
            {
                // The port is stored in the quoted form Cookie.Port expects; for example, port 443
                // becomes "443" including the quotes.
                string portQuotedString = "\"" + this.baseUri.Port + "\"";
                foreach (var cookie in this.cookies)
                {
                    // Expired cookies are skipped, and the domain must equal the host exactly, so
                    // a cookie for a parent domain is not sent.
                    if (!cookie.Expired && cookie.Domain == this.baseUri.Host)
                    {
                        // IE doesn't like Set-Cookie 2 headers.
                        // e.g., "Set-Cookie2: name="", Version=1;Domain="...
                        cookie.Port = portQuotedString;
                        request.CookieContainer.Add(cookie);
                    }
                }
            }

            HttpStatusCode statusCode;
            HttpWebResponse response = null;
            try
            {
                if (data != null)
                {
                    // When a body is present, its actual length overrides any contentLength passed
                    // in.
                    request.ContentLength = data.Length;

                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }

                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException wexc)
            {
                // ProtocolError means the server answered with an error status, so that response
                // is used normally. Other failures, such as DNS or connection errors, leave
                // response null.
                if (wexc.Status == WebExceptionStatus.ProtocolError)
                {
                    response = (HttpWebResponse)wexc.Response;
                }
            }
            finally
            {
                // This runs after the catch. If an exception other than WebException is thrown,
                // this block still runs and that exception then propagates.
                if (response != null)
                {
                    string portQuotedString = "\"" + this.baseUri.Port + "\"";
                    foreach (Cookie cookie in response.Cookies)
                    {
                        cookie.Port = portQuotedString;
                        // A cookie is identified by name, domain, path and port. A match is
                        // replaced in place, keeping its position in the list, and a new cookie is
                        // appended.
                        Cookie existingCookie = cookies.FirstOrDefault(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path && c.Port == cookie.Port);
                        if (existingCookie == null)
                        {
                            this.cookies.Add(cookie);
                        }
                        else
                        {
                            int index = this.cookies.IndexOf(existingCookie);
                            this.cookies[index] = cookie;
                        }
                    }

                    // The body is always decoded as UTF-8, whatever charset the response declares.
                    using (StreamReader responseReader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        responseBody = responseReader.ReadToEnd();
                    }
                    responseHeaders = response.Headers;
                    statusCode = response.StatusCode;
                    response.Close();
                }
                else
                {
                    // With no response, a 500 status is substituted so callers comparing against
                    // OK or Created see a failure.
                    statusCode = HttpStatusCode.InternalServerError;
                    responseBody = "";
                    responseHeaders = null;
                }
            }

            return statusCode;
        }

        /// <summary>
        /// True for codes 200 through 299 inclusive; for example, 201 gives true and 304 gives
        /// false.
        /// </summary>
        public static bool IsSuccessStatusCode(HttpStatusCode statusCode)
        {
            if ((int)statusCode < 200)
            {
                return false;
            }

            return (int)statusCode <= 299;
        }
    }
}
