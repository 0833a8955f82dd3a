/*
 * Opens fixed web pages through Process.Start, which hands each address to the system's default
 * handler; each static method opens one page, and the projects window uses the feedback page.
 */
namespace SyriLin.WP.App.Wizard
{
    public static class QuickLinksHelper
    {
        public static void OpenFeedbackWebSite()
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/support");
        }

        public static void OpenTelerikRegistrationForm()
        {
            System.Diagnostics.Process.Start("https://www.vendor.example/login.aspx?returnurl=%2faccount");
        }

        public static void OpenTermsAndConditionsWebSite()
        {
            System.Diagnostics.Process.Start("http://www.cloud-service.example/terms-of-use");
        }
    }
}
