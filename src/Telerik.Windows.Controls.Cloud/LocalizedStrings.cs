using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// Exposes one shared Resources instance so XAML can bind to localized strings through an
    /// instance of this class.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// Static, so every LocalizedStrings instance returns the same Resources object.
        /// </summary>
        private static Resources.Resources _localizedResources = new Resources.Resources();

        /// <summary>
        /// Initializes a new instance of the LocalizedStrings class.
        /// </summary>
        public LocalizedStrings()
        {
        }

        /// <summary>
        /// Gets the localized resources.
        /// </summary>
        public Resources.Resources LocalizedResources
        {
            get
            {
                return _localizedResources;
            }
        }
    }
}
