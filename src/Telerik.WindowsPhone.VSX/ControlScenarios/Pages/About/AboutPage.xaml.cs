/*
 * Code-behind of the About page scenario; its markup comes from AboutPage.xaml.
 */
using Microsoft.Phone.Controls;

namespace $selectedfoldernamespace$
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            this.InitializeComponent();
        }
    }
}
