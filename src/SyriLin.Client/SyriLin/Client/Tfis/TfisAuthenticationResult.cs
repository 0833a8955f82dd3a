/*
 * Reports whether an authentication attempt succeeded, with its token or error text. GetClaims
 * reads the access token string itself as URL-encoded name/value pairs.
 */
namespace SyriLin.Client.Tfis
{
    using System.Collections.Specialized;
    using System.Web;
    using Telerik.Tfis.Client;

    public class TfisAuthenticationResult
    {
        public Token Token { get; set; }

        public bool Success { get; set; }

        public string Error { get; set; }

        public NameValueCollection GetClaims()
        {
            return HttpUtility.ParseQueryString(this.Token.AccessToken);
        }
    }
}
