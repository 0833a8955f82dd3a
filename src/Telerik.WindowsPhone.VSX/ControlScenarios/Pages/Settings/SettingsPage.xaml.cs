/*
 * Code-behind of the Settings page scenario; its markup comes from SettingsPage.xaml.
 */
using Microsoft.Phone.Controls;

namespace $selectedfoldernamespace$
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        public SettingsPage()
        {
            this.InitializeComponent();
        }
    }
}
