/*
 * Application class of the project template; its constructor loads App.xaml and opens the start
 * page in a new phone frame.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace $safeprojectname$
{
    public partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
            // The leading slash makes the page path start at the project root.
            this.RootVisual = new PhoneApplicationFrame { Source = new System.Uri("/MainPage.xaml", System.UriKind.Relative) };
        }
    }
}
