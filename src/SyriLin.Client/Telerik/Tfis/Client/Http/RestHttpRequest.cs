/*
 * Sends one HTTP request through HttpWebRequest and flattens the outcome into a RestHttpResponse.
 * ExecuteAsync copies headers and matching cookies onto the request and writes the body when one
 * is given. It then reads the status, headers and body text. The response's cookies are merged
 * back into the same list passed to the constructor, so a caller that reuses that list carries
 * cookies across requests. WebException failures come back as a status instead of being thrown: an
 * HTTP error status keeps its code and headers, and no response at all yields 500.
 */
namespace Telerik.Tfis.Client.Http
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    public class RestHttpRequest
    {
        public RestHttpRequest(string url, byte[] data, string httpMethod, IList<Cookie> cookies, string contentType, NameValueCollection headers = null)
        {
            // A null headers argument becomes an empty collection, so Headers is not null after
            // construction. Cookies may stay null, and AddCookies and UpdateCookies both skip a
            // null list.
            this.Headers = headers ?? new NameValueCollection();
            this.ContentType = contentType;
            this.Cookies = cookies;
            this.HttpMethod = httpMethod;
            this.Data = data;
            this.Url = url;
        }

        public string Url { get; private set; }

        public byte[] Data { get; private set;}

        public string HttpMethod { get; private set; }

        public IList<Cookie> Cookies { get; private set; }

        public string ContentType { get; private set; }

        public NameValueCollection Headers { get; private set; }

        public async Task<RestHttpResponse> ExecuteAsync()
        {
            var uri = new Uri(this.Url);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            // Redirects are not followed, so a redirect's status and headers reach the caller as
            // the result of this one request.
            request.AllowAutoRedirect = false;
            request.Method = this.HttpMethod;
            request.ContentType = this.ContentType;
            // A fresh container per request holds only the cookies that pass AddCookies' filter.
            // Setting a container is also what lets response.Cookies be filled for UpdateCookies.
            request.CookieContainer = new CookieContainer();
            this.AddHeaders(request.Headers, this.Headers);
            this.AddCookies(request.CookieContainer, this.Cookies, uri);

            var responseModel = new RestHttpResponse();
            HttpWebResponse response = null;

            try
            {
                // ContentLength has to be set before the request stream is opened. A null Data
                // sends no body at all.
                if (this.Data != null)
                {
                    request.ContentLength = this.Data.Length;

                    using (var reqStream = await request.GetRequestStreamAsync())
                    {
                        await reqStream.WriteAsync(this.Data, 0, this.Data.Length);
                        await reqStream.FlushAsync();
                    }
                }

                using (response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    responseModel.HttpStatusCode = response.StatusCode;
                    responseModel.StatusDescription = response.StatusDescription;
                    responseModel.ResponseHeaders = response.Headers;

                    // Cookies are merged only on this path. The ProtocolError branch below never
                    // calls UpdateCookies, so cookies from an error response are not kept.
                    this.UpdateCookies(response, this.Cookies, uri);

                    using (var responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            using (var responseReader = new StreamReader(responseStream))
                            {
                                responseModel.Body = responseReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with an error status. Its code and
                // headers are kept but its body is not read, and any other WebException status
                // leaves response null.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    using (response = (HttpWebResponse)ex.Response)
                    {
                        responseModel.HttpStatusCode = response.StatusCode;
                        responseModel.StatusDescription = response.StatusDescription;
                        responseModel.ResponseHeaders = response.Headers;
                    }
                }
            }
            finally
            {
                // Response is still null here when no response object was obtained, such as after
                // a connection failure. The result then reports 500 with a null description and
                // body. Exceptions other than WebException still propagate after this block runs.
                if (response == null)
                {
                    responseModel.HttpStatusCode = HttpStatusCode.InternalServerError;
                }
            }

            return responseModel;
        }

        /// <summary>
        /// Each key is added once with its NameValueCollection value, so a key that holds several
        /// values arrives as one comma-joined value.
        /// </summary>
        private void AddHeaders(WebHeaderCollection webHeaderCollection, NameValueCollection headers)
        {
            if (headers != null)
            {
                foreach (var key in headers.Keys)
                {
                    webHeaderCollection.Add(key.ToString(), headers[key.ToString()]);
                }
            }
        }

        private void AddCookies(CookieContainer cookieContainer, IEnumerable<Cookie> cookies, Uri requestUri)
        {
            if (cookies != null)
            {
                // For port 8080 this gives "8080" with the quote characters included, matching how
                // response cookies report their port.
                var quotedPort = string.Format(@"""{0}""", requestUri.Port);

                foreach (var cookie in cookies)
                {
                    // Only unexpired cookies whose Domain equals the request host exactly are
                    // sent. Port is overwritten on the caller's own Cookie objects.
                    if (!cookie.Expired && cookie.Domain == requestUri.Host)
                    {
                        // HACK: Cookie.Port returns the port with quotes from the response, but not from the request.
                        cookie.Port = quotedPort;

                        cookieContainer.Add(cookie);
                    }
                }
            }
        }

        private void UpdateCookies(HttpWebResponse webResponse, IList<Cookie> cookies, Uri requestUri)
        {
            foreach (Cookie cookie in webResponse.Cookies)
            {
                // HACK: Cookie.Port returns the port with quotes, so we have to add quotes to compare ports.
                var quotedPort = string.Format(@"""{0}""", requestUri.Port);
                cookie.Port = quotedPort;

                if (cookies != null)
                {
                    // A stored cookie matches only when name, domain, path and port all agree.
                    // Replacing it in place rather than appending avoids adding a second entry
                    // with the same key, which would make a later SingleOrDefault throw.
                    var matchingCookie = cookies.SingleOrDefault(c => 
                        c.Name == cookie.Name 
                        && c.Domain == cookie.Domain 
                        && c.Path == cookie.Path 
                        && c.Port == cookie.Port);

                    if (matchingCookie == null)
                    {
                        cookies.Add(cookie);
                    }
                    else
                    {
                        var matchingIndex = cookies.IndexOf(matchingCookie);
                        cookies[matchingIndex] = cookie;
                    }
                }
            }
        }
    }
}
