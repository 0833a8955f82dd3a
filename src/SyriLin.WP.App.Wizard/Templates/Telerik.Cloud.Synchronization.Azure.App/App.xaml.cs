/*
 * Initializes the cloud provider with Azure settings, service key and service address, before
 * creating the root phone frame that the first page needs.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Telerik.Windows.Cloud;
using Telerik.Windows.Cloud.Azure;

namespace $safeprojectname$
{
    public partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
            CloudProvider.Init(new AzureProviderSettings { ApiKey = "$AzureServiceKey$", ServiceUri = "$AzureServiceUri$" });
            this.RootVisual = new PhoneApplicationFrame();
        }
    }
}
