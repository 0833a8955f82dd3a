/*
 * Holds one shared instance, created in the static constructor and reached through Instance, that
 * records which login provider was selected so other code can read it later.
 */
namespace Telerik.Windows.Controls.Cloud.Authentication
{
    internal class SocialLoginContext
    {
        private static readonly SocialLoginContext instance;

        private SocialLoginContext()
        {
        }

        static SocialLoginContext()
        {
            instance = new SocialLoginContext();
        }

        internal LoginProviderInfo SelectedProvider
        {
            get;
            set;
        }

        internal static SocialLoginContext Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
