/*
 * Holds an access token string and its expiry value, as parsed from a token reply.
 */
namespace Telerik.Tfis.Client
{
    public class Token
    {
        public string AccessToken { get; set; }

        public int AccessTokenExpiresIn { get; set; }
    }
}
