/*
 * Initializes the cloud provider with an API key and CloudUser as the user type, then sets the
 * root phone frame.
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
            CloudProvider.Init(new EverliveProviderSettings { ApiKey = "$EverliveApplicationKey$", UserType = typeof(CloudUser) });
            this.RootVisual = new PhoneApplicationFrame();
        }
    }

    /// <summary>
    /// User record type handed to the provider, carrying ICloudUser's username and password.
    /// </summary>
    public class CloudUser : EverliveDataItem, ICloudUser
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
