// Stand-in for the phone shell (Microsoft.Phone.Shell): the application bar, its buttons and menu items (shown by
// the page as a context menu whose entries raise Click), and the application service's state dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode
    {
        Default,
        Minimized,
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public ApplicationBar()
        {
            this.IsVisible = true;
        }

        public ApplicationBarMode Mode { get; set; }

        public bool IsVisible { get; set; }

        public IList Buttons { get; } = new ArrayList();

        public IList MenuItems { get; } = new ArrayList();

        /// <summary>Puts the buttons and menu items into the menu; false when the bar is hidden.</summary>
        internal bool Fill(ItemCollection menuItems)
        {
            menuItems.Clear();
            foreach (ApplicationBarMenuItem item in this.Buttons)
            {
                menuItems.Add(item.ToMenuItem());
            }

            foreach (ApplicationBarMenuItem item in this.MenuItems)
            {
                menuItems.Add(item.ToMenuItem());
            }

            return this.IsVisible;
        }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
        }

        public ApplicationBarMenuItem(string text)
        {
            this.Text = text;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        internal MenuItem ToMenuItem()
        {
            var menuItem = new MenuItem { Header = this.Text };
            menuItem.Click += (sender, e) =>
            {
                EventHandler handler = this.Click;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            };
            return menuItem;
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class PhoneApplicationService
    {
        private static readonly PhoneApplicationService current = new PhoneApplicationService();

        /// <summary>
        /// Private here, so the one instance is the one Current returns. The phone's class has a
        /// public constructor, and the app declares its instance in XAML.
        /// </summary>
        private PhoneApplicationService()
        {
            // State starts empty and is kept only in memory. On the phone, State survives
            // deactivation.
            this.State = new Dictionary<string, object>();
        }

        public static PhoneApplicationService Current
        {
            get { return current; }
        }

        public IDictionary<string, object> State { get; private set; }
    }
}
