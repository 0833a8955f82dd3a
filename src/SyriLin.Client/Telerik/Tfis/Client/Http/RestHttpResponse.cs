/*
 * Carries the status, description, headers and body text that RestHttpRequest reads from one
 * response.
 */
namespace Telerik.Tfis.Client.Http
{
    using System.Net;

    public class RestHttpResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public string Body { get; set; }

        public WebHeaderCollection ResponseHeaders { get; set; }

        public string StatusDescription { get; set; }
    }
}
