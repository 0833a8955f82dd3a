using System.Threading.Tasks;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// The social sign-in services RadCloudLogin supports. The name is stored as text with a kept-signed-in token.
    /// </summary>
    public enum LoginProvider
    {
        Facebook,
        Google,
        LiveId,
    }

    /// <summary>
    /// Obtains the social login token for the given provider in place of the built-in browser page; a null or empty
    /// token means cancelled.
    /// </summary>
    public delegate Task<string> RetrieveSocialLoginTokenHandler(LoginProvider provider);
}
