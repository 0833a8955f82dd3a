/*
 * Initializes the cloud provider with its API key before the phone frame becomes root, so pages
 * created later find it ready.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Telerik.Windows.Cloud;

namespace $safeprojectname$
{
    public partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
            CloudProvider.Init(new EverliveProviderSettings { ApiKey = "$EverliveApplicationKey$" });
            this.RootVisual = new PhoneApplicationFrame();
        }
    }
}
