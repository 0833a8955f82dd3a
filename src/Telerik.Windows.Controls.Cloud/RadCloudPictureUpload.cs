namespace Telerik.Windows.Controls.Cloud
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Imaging;
    using Microsoft.Phone.Tasks;
    using Telerik.Windows.Cloud;
    using Telerik.Windows.Controls.Primitives;

    /// <summary>
    /// Lets the user choose a photo, uploads it and its thumbnail through the cloud provider and hands on a picture
    /// item that points at both files. The item is not stored; the gallery or the app creates it.
    /// </summary>
    public class RadCloudPictureUpload : RadControl
    {
        private const int ThumbnailWidth = 200;

        private ButtonBase uploadButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadCloudPictureUpload"/> class.
        /// </summary>
        public RadCloudPictureUpload()
        {
            this.DefaultStyleKey = typeof(RadCloudPictureUpload);
        }

        /// <summary>
        /// Occurs when the picture and its thumbnail are uploaded; the arguments carry the new picture item.
        /// </summary>
        public event EventHandler<PictureUploadEventArgs> PictureUploaded;

        /// <summary>
        /// Occurs when no photo was chosen or an upload failed.
        /// </summary>
        public event EventHandler<EventArgs> PictureUploadFailed;

        /// <summary>
        /// Gets or sets the picture item that receives the uploaded file ids. When null, one is created from
        /// <see cref="PictureInstanceType"/>.
        /// </summary>
        public ICloudPictureItem PictureInstance { get; set; }

        /// <summary>
        /// Gets or sets the type of the picture items to create; when null, the provider's pictures type is used.
        /// </summary>
        public Type PictureInstanceType { get; set; }

        /// <summary>
        /// Makes a JPEG thumbnail, <see cref="ThumbnailWidth"/> pixels wide, of the image in the stream.
        /// </summary>
        /// <param name="imageStream">The image.</param>
        /// <returns>The thumbnail, positioned at its start.</returns>
        public static Stream GetThumbnailStream(Stream imageStream)
        {
            var bitmap = new BitmapImage();
            bitmap.CreateOptions = BitmapCreateOptions.None;
            bitmap.SetSource(imageStream);
            var image = new WriteableBitmap(bitmap);
            int height = Math.Max(1, image.PixelHeight * ThumbnailWidth / image.PixelWidth);

            var thumbnail = new MemoryStream();
            image.SaveJpeg(thumbnail, ThumbnailWidth, height, 0, 85);
            thumbnail.Position = 0;
            return thumbnail;
        }

        /// <summary>
        /// Looks up the upload button and starts an upload when it is clicked.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.uploadButton = this.GetTemplatePart<ButtonBase>("PART_UploadButton", false);
            if (this.uploadButton != null)
            {
                this.uploadButton.Click += (sender, e) => this.UploadImage();
            }
        }

        /// <summary>
        /// Shows the photo chooser; the chosen photo is uploaded and <see cref="PictureUploaded"/> or
        /// <see cref="PictureUploadFailed"/> is raised.
        /// </summary>
        public void UploadImage()
        {
            var chooser = new PhotoChooserTask();
            chooser.Completed += this.OnPhotoChosen;
            chooser.Show();
        }

        /// <summary>
        /// Raises the <see cref="PictureUploaded"/> event.
        /// </summary>
        /// <param name="args">The uploaded picture.</param>
        protected virtual void OnPictureUploaded(PictureUploadEventArgs args)
        {
            EventHandler<PictureUploadEventArgs> handler = this.PictureUploaded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="PictureUploadFailed"/> event.
        /// </summary>
        /// <param name="args">Empty arguments.</param>
        protected virtual void OnPictureUploadFailed(EventArgs args)
        {
            EventHandler<EventArgs> handler = this.PictureUploadFailed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private async void OnPhotoChosen(object sender, PhotoResult e)
        {
            if (e.TaskResult != TaskResult.OK || e.ChosenPhoto == null)
            {
                this.OnPictureUploadFailed(EventArgs.Empty);
                return;
            }

            ICloudPictureItem picture;
            try
            {
                string fileName = Path.GetFileName(e.OriginalFileName);
                Stream thumbnailStream = GetThumbnailStream(e.ChosenPhoto);
                e.ChosenPhoto.Position = 0;

                Guid pictureId = await CloudProvider.CurrentProvider.UploadFileAsync(fileName, e.ChosenPhoto);
                Guid thumbnailId = await CloudProvider.CurrentProvider.UploadFileAsync("thumb_" + fileName, thumbnailStream);
                if (pictureId == Guid.Empty || thumbnailId == Guid.Empty)
                {
                    this.OnPictureUploadFailed(EventArgs.Empty);
                    return;
                }

                picture = this.PictureInstance ?? (ICloudPictureItem)Activator.CreateInstance(this.PictureInstanceType ?? CloudProvider.Current.PicturesType);
                picture.PictureId = pictureId;
                picture.PictureThumbnailId = thumbnailId;
            }
            catch (Exception)
            {
                this.OnPictureUploadFailed(EventArgs.Empty);
                return;
            }

            this.OnPictureUploaded(new PictureUploadEventArgs(picture));
        }
    }
}
