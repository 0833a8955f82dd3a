using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls.Cloud.PictureGallery;

namespace Telerik.Windows.Controls.Cloud.PictureGallery
{
    /// <summary>
    /// Provides a command that saves an Image loaded in a Cloud to a remote cloud.
    /// The command has no predefined <see cref="RadImageEditor"/> instance,
    /// it uses the one that is found in the root visual of the application.
    /// </summary>
    public class SaveImageToCloudCommand : ICommand
    {
        /// <summary>
        /// Set on the first call to CanExecute, so CanExecuteChanged is raised only once for this
        /// instance.
        /// </summary>
        private bool oldValue;

        /// <summary>
        /// Determines if the command can be executed.
        /// Currently this method always returns true.
        /// </summary>
        /// <param name="parameter">Parameter that is not used in this method.</param>
        /// <returns>This method always returns true.</returns>
        public bool CanExecute(object parameter)
        {
            // The first query raises CanExecuteChanged once, so bound controls re-query and pick
            // up the true result.
            if (!oldValue)
            {
                oldValue = true;
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }

            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command can be executed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command by uploading the modified image of the
        /// <see cref="RadImageEditor"/> instance found in the root visual of the application
        /// and replacing the pictures of the selected gallery item with it.
        /// </summary>
        /// <param name="parameter">Parameter that is not used in this method.</param>
        public async void Execute(object parameter)
        {
            RadImageEditor radImageEditor = Application.Current.RootVisual.FindChildByType<RadImageEditor>();
            // While an editor tool is still active, nothing is saved and the command returns with
            // no feedback.
            if (radImageEditor.CurrentTool != null)
            {
                return;
            }

            WriteableBitmap image = (WriteableBitmap)radImageEditor.ModifiedImage;
            MemoryStream stream = new MemoryStream();
            // Encodes at full pixel size with quality 100; the orientation argument is 0.
            image.SaveJpeg(stream, image.PixelWidth, image.PixelHeight, 0, 100);
            // SaveJpeg leaves the position at the end, so it is rewound before the thumbnail is
            // made from it.
            stream.Seek(0, SeekOrigin.Begin);

            var phonePage = Application.Current.RootVisual.FindChildByType<PhoneApplicationPage>();
            var galleryViewModel = phonePage.DataContext as GalleryViewModel;
            ICloudPictureItem existingItem = galleryViewModel.SelectedItem as ICloudPictureItem;
            // Store the Id's that need to be deleted later.
            Guid existingImageId = existingItem.PictureId;
            // Captured before the item is overwritten, because these ids are needed afterward to
            // delete the old files.
            Guid existingImageThumbnailId = existingItem.PictureThumbnailId;

            // A fresh Guid keeps each saved edit's file name unique, and the thumbnail uses the
            // same name with "thumb_" in front.
            string fileName = "ImageEditor" + Guid.NewGuid() + ".jpg";

            // Create a thumbnail for the image. 
            Stream thumbnailStream = RadCloudPictureUpload.GetThumbnailStream(stream);
            // Making the thumbnail reads the stream, so it is rewound again before the full image
            // is uploaded.
            stream.Position = 0;

            // This is async void, so a network or server failure ends the save here; the old
            // files are then kept.
            try
            {
                var pictureId = await Telerik.Windows.Cloud.CloudProvider.CurrentProvider.UploadFileAsync(fileName, stream);
                var thumbnailId = await Telerik.Windows.Cloud.CloudProvider.CurrentProvider.UploadFileAsync("thumb_" + fileName, thumbnailStream);

                // Update the older picture item.
                existingItem.PictureId = pictureId;
                existingItem.PictureThumbnailId = thumbnailId;

                // The item is updated to point at the new files before the old ones are deleted, so
                // the stored item never points at files already removed.
                var result = await CloudProvider.CurrentProvider.UpdateDataItemAsync(existingItem);
                if (!result)
                {
                    return;
                }

                // Remove the old images from the Cloud too.
                await CloudProvider.CurrentProvider.DeleteFileAsync(existingImageId);
                await CloudProvider.CurrentProvider.DeleteFileAsync(existingImageThumbnailId);
            }
            catch (Exception)
            {
            }
        }       
    }
}
