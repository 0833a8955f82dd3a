using System;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// Wraps the arguments that should be passed when an WriteableBitmap has been successfully uploaded.
    /// </summary>
    public class PictureUploadEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PictureUploadEventArgs"/> class.
        /// </summary>
        /// <param name="pictureItem">Item for the uploaded image.</param>
        public PictureUploadEventArgs(ICloudPictureItem pictureItem)
        {
            // The item is stored as given, with no null check; the private setter means it is
            // fixed once constructed.
            this.PictureItem = pictureItem;
        }

        /// <summary>
        /// Gets the uploaded image item.
        /// </summary>
        public ICloudPictureItem PictureItem { get; private set; }
    }
}
