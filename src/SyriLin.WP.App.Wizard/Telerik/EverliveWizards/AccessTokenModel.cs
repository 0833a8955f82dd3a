/*
 * Pairs an access token string with an integer expiry value. The one-argument constructor leaves
 * the expiry at 0.
 */
namespace Telerik.EverliveWizards
{
    internal class AccessTokenModel
    {
        public AccessTokenModel(string accessToken)
        {
            this.AccessToken = accessToken;
        }

        public AccessTokenModel(string accessToken, int accessTokenExpiresOn)
        {
            this.AccessToken = accessToken;
            this.AccessTokenExpiresOn = accessTokenExpiresOn;
        }

        public string AccessToken { get; set; }

        public int AccessTokenExpiresOn { get; set; }
    }
}
