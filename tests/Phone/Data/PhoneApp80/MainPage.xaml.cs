/*
 * Main page of the other sample phone app; its constructor just loads its XAML.
 */
using Microsoft.Phone.Controls;

namespace PhoneApp80
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            this.InitializeComponent();
        }
    }
}
