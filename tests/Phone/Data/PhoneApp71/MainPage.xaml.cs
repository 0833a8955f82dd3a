/*
 * Main page of a sample phone app; its constructor only loads the XAML.
 */
using Microsoft.Phone.Controls;

namespace PhoneApp71
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            this.InitializeComponent();
        }
    }
}
