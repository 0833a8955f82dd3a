using System.Collections;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// View model for picture gallery.
    /// </summary>
    public class GalleryViewModel
    {
        /// <summary>
        /// The list with gallery items
        /// </summary>
        public IEnumerable Items
        {
            // Plain auto properties raise no change notification, so bindings read only the values
            // present when they bind.
            get;
            set;
        }

        /// <summary>
        /// The selected gallery item
        /// </summary>
        public object SelectedItem
        {
            get;
            set;
        }
    }
}
