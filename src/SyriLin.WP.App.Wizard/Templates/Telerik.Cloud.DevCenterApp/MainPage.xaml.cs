/*
 * Phone page whose constructor only loads its XAML markup.
 */
using Microsoft.Phone.Controls;

namespace $safeprojectname$
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            this.InitializeComponent();
        }
    }
}
