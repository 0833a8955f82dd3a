// Stand-in for the phone platform's pages, frame and browser (Microsoft.Phone.Controls): WPF pages in a WPF frame;
// the frame calls OnNavigatedTo and adds the phone's theme text styles to the application, the page carries them
// too and shows its application bar as a context menu.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The page's Orientation and SupportedOrientations are plain properties that change no layout,
    /// whereas on the phone the page turns with the device. These enums also lack the phone's
    /// PortraitOrLandscape value and its landscape left and right orientations.
    /// </summary>
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
    }

    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
    }

    public class PhoneApplicationPage : Page
    {
        public PhoneApplicationPage()
        {
            this.Resources.MergedDictionaries.Add(PhoneTheme.Styles);
            this.ContextMenu = new ContextMenu();
            this.ContextMenuOpening += (sender, e) => e.Handled = this.ApplicationBar == null || !this.ApplicationBar.Fill(this.ContextMenu.Items);
        }

        public ApplicationBar ApplicationBar { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e)
        {
            this.OnNavigatedTo(e);
        }
    }

    public class PhoneApplicationFrame : Frame
    {
        public PhoneApplicationFrame()
        {
            if (Application.Current != null && !Application.Current.Resources.MergedDictionaries.Contains(PhoneTheme.Styles))
            {
                Application.Current.Resources.MergedDictionaries.Add(PhoneTheme.Styles);
            }

            this.Navigated += (sender, e) =>
            {
                var page = e.Content as PhoneApplicationPage;
                if (page != null)
                {
                    page.RaiseNavigatedTo(e);
                }
            };
        }
    }

    /// <summary>The phone's browser control over WPF's (sealed) browser.</summary>
    public class WebBrowser : ContentControl
    {
        private readonly System.Windows.Controls.WebBrowser browser = new System.Windows.Controls.WebBrowser();

        public WebBrowser()
        {
            this.Content = this.browser;
            this.browser.Navigated += (sender, e) =>
            {
                NavigatedEventHandler handler = this.Navigated;
                if (handler != null)
                {
                    handler(this, e);
                }
            };
        }

        public event NavigatedEventHandler Navigated;

        public void Navigate(Uri uri)
        {
            this.browser.Navigate(uri);
        }

        public object InvokeScript(string scriptName, params string[] args)
        {
            return this.browser.InvokeScript(scriptName, args);
        }
    }

    internal static class PhoneTheme
    {
        private static ResourceDictionary styles;

        internal static ResourceDictionary Styles
        {
            get
            {
                if (styles == null)
                {
                    styles = new ResourceDictionary();
                    styles.Add("PhoneTextNormalStyle", TextStyle(20, 1));
                    styles.Add("PhoneTextSubtleStyle", TextStyle(20, 0.6));
                    styles.Add("PhoneTextTitle2Style", TextStyle(32, 1));
                }

                return styles;
            }
        }

        private static Style TextStyle(double fontSize, double opacity)
        {
            var style = new Style(typeof(TextBlock));
            style.Setters.Add(new Setter(TextBlock.FontSizeProperty, fontSize));
            style.Setters.Add(new Setter(UIElement.OpacityProperty, opacity));
            return style;
        }
    }
}
