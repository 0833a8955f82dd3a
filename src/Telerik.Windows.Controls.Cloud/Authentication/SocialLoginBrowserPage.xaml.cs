using System.Windows.Controls;
using System.Windows.Navigation;

namespace Telerik.Windows.Controls.Cloud.Authentication
{
    /// <summary>
    /// Page responsible for social login authentication loading web elements in WebBrowserControl, then extracting access token from them and
    /// passing it to mandatory login provider instance.
    /// </summary>
    public partial class SocialLoginBrowserPage
    {        
        private LoginProviderInfo provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="SocialLoginBrowserPage"/> class.
        /// </summary>
        public SocialLoginBrowserPage()
        {
            this.InitializeComponent();

            this.Loaded += this.SocialLoginBrowserPage_Loaded;
        }

        private void SocialLoginBrowserPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Read on each Loaded, so returning to the page restarts the login.
            provider = SocialLoginContext.Instance.SelectedProvider;
            if (provider != null)
            {
                provider.StartLoginProcedure(this.browserControl);
            }
        }

        private async void browserControl_Navigated(object sender, NavigationEventArgs e)
        {
            // Runs after every navigation, including intermediate provider pages, so a false
            // result is normal until the final redirect. Provider is only set in Loaded; if it was
            // null or Navigated fires before Loaded, this throws.
            bool successfulLogin = await this.provider.TryRetrieveAccessToken(this.browserControl, e);

            if (successfulLogin)
            {
                // With no back entry the page stays open on the browser after a successful
                // sign-in.
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            }
        }
    }
}
