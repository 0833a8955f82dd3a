using System.ComponentModel;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// The event arguments for the <see cref="RadCloudPictureGallery.NewPictureItemCreating"/> event.
    /// </summary>
    public class NewPictureItemCreatingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Creates an instance of <see cref="NewPictureItemCreatingEventArgs"/> class.
        /// </summary>
        public NewPictureItemCreatingEventArgs(ICloudPictureItem item)
        {
            // Set once here, since the setter is private and handlers can only read the item or
            // cancel.
            this.NewPictureItem = item;
        }

        /// <summary>
        /// Returns the new to be created picture item.
        /// </summary>
        public ICloudPictureItem NewPictureItem { get; private set; }
    }
}
