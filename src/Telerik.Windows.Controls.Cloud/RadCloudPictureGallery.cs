/*
 * A jump list of cloud-stored pictures with gallery actions. Tapping a picture opens a slide page;
 * static helpers open an edit page, delete pictures after a message-box confirmation, or share a
 * picture through the phone's share task. Every instance uses one static GalleryViewModel, and
 * SetGalleryContext copies this list's items and selection into it each time cloud items load or
 * an item is tapped. Adding a picture runs an upload control, raises a cancellable creating event,
 * creates the item through the current cloud provider and then reloads the list. Sharing downloads
 * the image, re-encodes it as JPEG in isolated storage, saves it to the media library and passes
 * the saved file's path to the share task.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;
using Telerik.Windows.Cloud;
using Telerik.Windows.Data;
using MessageBoxClosedEventArgs = Telerik.Windows.Controls.MessageBoxClosedEventArgs;
#endregion Usings

namespace Telerik.Windows.Controls.Cloud
{
    public class RadCloudPictureGallery : RadCloudJumpList
    {
        /// <summary>
        /// Pack-style path to the slide page in this assembly, used only when
        /// SlideViewNavigationUri is null.
        /// </summary>
        private const string SlidePageLocation = "/Telerik.Windows.Controls.Cloud;component/PictureGallery/SlidePage.xaml";

        private const string EditPageLocation = "/Telerik.Windows.Controls.Cloud;component/PictureGallery/EditPage.xaml";

        /// <summary>
        /// Empty marker file in isolated storage. Only its existence is checked; nothing is ever
        /// written to it or read from it.
        /// </summary>
        private const string ShareSettingsFileName = "TelerikSharingPreferences.xml";

        private const int ThumbnailWidth = 200;

        /// <summary>
        /// Backing delegates for the explicit event accessors below, raised through the protected
        /// virtual On... methods.
        /// </summary>
        private EventHandler<NewPictureItemCreatingEventArgs> newPictureItemCreating;
        private EventHandler<EventArgs> newPictureItemCreated;

        /// <summary>
        /// Gallery instances not yet finalized; the shared context is cleared only when none is left.
        /// </summary>
        private static int instanceCount;

        /// <summary>
        /// Each constructor replaces the shared GalleryContext with a fresh view model, so a second
        /// gallery discards whatever the first had stored there. The count is what lets the
        /// finalizer tell when the last instance is gone.
        /// </summary>
        public RadCloudPictureGallery()
        {
            Interlocked.Increment(ref instanceCount);
            this.DefaultStyleKey = typeof(RadCloudPictureGallery);

            GalleryContext = new GalleryViewModel();

            this.CloudItemsLoaded += this.OnCloudItemsLoaded;
        }

        ~RadCloudPictureGallery()
        {
            // Interlocked is used because finalizers run on the finalizer thread, while
            // constructors run on the UI thread.
            if (Interlocked.Decrement(ref instanceCount) == 0 && GalleryContext != null)
            {
                // The view model is static and shared by every gallery instance, so it is cleared
                // only when the last instance is finalized, and SetGalleryContext recreates it on
                // the next load.
                GalleryContext.Items = null;
                GalleryContext.SelectedItem = null;
                GalleryContext = null;
            }
        }

        //////////////////////////////////////////////////// Events ///////////////////////////////////////////////////
        public event EventHandler<NewPictureItemCreatingEventArgs> NewPictureItemCreating
        {
            add
            {
                this.newPictureItemCreating += value;
            }
            remove
            {
                this.newPictureItemCreating -= value;
            }
        }

        public event EventHandler<EventArgs> NewPictureItemCreated
        {
            add
            {
                this.newPictureItemCreated += value;
            }
            remove
            {
                this.newPictureItemCreated -= value;
            }
        }

        /////////////////////////////////////////// Properties and Fields /////////////////////////////////////////////
        public static GalleryViewModel GalleryContext
        {
            get;
            set;
        }

        /// <summary>
        /// When set, an item tap navigates here instead of to the built-in slide page.
        /// </summary>
        public Uri SlideViewNavigationUri
        {
            get;
            set;
        }

        ///////////////////////////////////////////////// Methods /////////////////////////////////////////////////////
        public static void Edit(ICloudPictureItem picture)
        {
            UpdateSelectedItem(picture);
            NavigateToPage(EditPageLocation);
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it. The dialog answer arrives
        /// later, and the actual sharing happens in OnWebClient_OpenReadCompleted after the
        /// download. With requestConfirmation false, or once the marker file exists, the image is
        /// downloaded straight away.
        /// </summary>
        public static async void Share(ICloudPictureItem picture, bool requestConfirmation)
        {
            // Check if the user requested previous preference and create settings file if necessary
            bool performedSharingBefore = LoadSharingPreferences();

            // Request sharing confirmation
            if (requestConfirmation && !performedSharingBefore)
            {
                var closedEventArgs = await RadMessageBox.ShowAsync(
                                               CloudStringResources.ShareMessageTitle,
                                               MessageBoxButtons.OKCancel,
                                               CloudStringResources.ShareMessageContent,
                                               CloudStringResources.ShareMessageConfirmation,
                                               false,
                                               true,
                                               HorizontalAlignment.Stretch,
                                               VerticalAlignment.Top
                                           );

                // The marker is saved even if the user then taps Cancel, so every later confirmed
                // share skips the dialog.
                if (closedEventArgs.IsCheckBoxChecked)
                {
                    SaveSharingPreferences();
                }


                // If the user requested confirmation and then canceled - do nothing else
                if (closedEventArgs.Result != DialogResult.Cancel)
                {
                    SaveImageConfirmed(picture.PictureUri);
                }
            }
            else
            {
                SaveImageConfirmed(picture.PictureUri);
            }
        }

        /// <summary>
        /// Only a dialog result of OK calls the provider; any other result returns false with
        /// nothing deleted. On success the shared Items gets a new sequence instead of being
        /// changed in place. For example, with A, B, C, deleting B assigns a new list of A, C. The
        /// gallery's own ItemsSource is not reloaded here.
        /// </summary>
        public static async Task<bool> DeleteAsync(ICloudPictureItem picture)
        {
            var buttons = new List<object>
                          {
                              CloudStringResources.DeleteText,
                              CloudStringResources.CancelText,
                          };
            var closedEventArgs = await RadMessageBox.ShowAsync(
                                           buttons,
                                           CloudStringResources.DeleteMessageTitle,
                                           CloudStringResources.DeleteSingleImageMessage
                                       );

            // If the user requested confirmation and then canceled - do nothing else
            if (closedEventArgs.Result != DialogResult.OK)
            {
                return false;
            }

            bool isDeleted = await CloudProvider.CurrentProvider.DeleteDataItemAsync(picture);
            if (isDeleted)
            {
                var items = GalleryContext.Items.Cast<ICloudPictureItem>().ToList();
                items.Remove(picture);
                GalleryContext.Items = items.AsEnumerable<ICloudPictureItem>();
            }
            return isDeleted;
        }

        public async Task<bool> DeleteAsync(IEnumerable<ICloudPictureItem> pictures)
        {
            // Null or empty input counts as success, and no dialog is shown.
            if (pictures == null || pictures.Count() == 0)
            {
                return true;
            }

            // With one picture the single-image text is shown; with two or more, the
            // multiple-images text.
            string message = pictures.Count() > 1 ? CloudStringResources.DeleteMultipleImagesMessage : CloudStringResources.DeleteSingleImageMessage;

            var buttons = new List<object>
            {
                CloudStringResources.DeleteText,
                CloudStringResources.CancelText,
            };

            var closedEventArgs = await RadMessageBox.ShowAsync(
                                           buttons,
                                           CloudStringResources.DeleteMessageTitle,
                                           message
                                       );

            // If the user requested confirmation and then canceled - do nothing else
            if (closedEventArgs.Result != DialogResult.OK)
            {
                return false;
            }

            // If the provider reports false, nothing is reloaded and the list still shows every
            // picture, including any that were deleted.
            bool allDeleted = await CloudProvider.CurrentProvider.DeleteDataItemsAsync(pictures);
            if (allDeleted)
            {
                await this.ReloadCloudItemsAsync();
            }
            return allDeleted;
        }

        protected override async void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            var state = PhoneApplicationService.Current.State;

            // Another page can set the "ReloadGallery" state key to ask for a refresh. The key is
            // removed only after the reload finishes, so a failed reload (e.g. a network error)
            // keeps the request for the next load.
            if (state.ContainsKey("ReloadGallery"))
            {
                // Exceptions are swallowed because this is an async void handler; an escaping
                // exception would be rethrown on the UI context instead of reaching a caller.
                try
                {
                    await this.ReloadCloudItemsAsync();
                    state.Remove("ReloadGallery");
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A new upload control is created on each call, and its handlers are attached to that
        /// control alone. Busy mode starts before the upload, and every outcome ends it: upload
        /// failure, cancellation by a NewPictureItemCreating handler, or the end of creation.
        /// </summary>
        public void AddNewPicture()
        {
            var uploadPictureControl = new RadCloudPictureUpload();
            uploadPictureControl.PictureUploaded += this.OnPictureUploadControl_PictureUploaded;
            uploadPictureControl.PictureUploadFailed += this.OnPictureUploadControl_PictureUploadFailed;

            this.StartBusyMode();

            uploadPictureControl.UploadImage();
        }

        /// <summary>
        /// Handlers may set Cancel on the args. The uploaded handler reads it only after all
        /// handlers have run, so the last value set decides.
        /// </summary>
        protected virtual void OnNewPictureItemCreating(NewPictureItemCreatingEventArgs args)
        {
            var handler = this.newPictureItemCreating;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void OnNewPictureItemCreated(EventArgs args)
        {
            var handler = this.newPictureItemCreated;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Control comes here after the upload control reports the uploaded picture, before
        /// anything is created in the cloud.
        /// </summary>
        private async void OnPictureUploadControl_PictureUploaded(object sender, PictureUploadEventArgs e)
        {
            var picture = e.PictureItem;

            var args = new NewPictureItemCreatingEventArgs(picture);
            this.OnNewPictureItemCreating(args);

            // Cancelling skips both the cloud creation and the reload, so the list stays exactly
            // as it was.
            if (args.Cancel)
            {
                this.EndBusyMode();
                return;
            }

            bool isPictureCreated;
            // A provider exception is treated the same as a false result: no created event, but
            // the reload below still runs.
            try
            {
                isPictureCreated = await CloudProvider.CurrentProvider.CreateDataItemAsync(picture);
            }
            catch (Exception)
            {
                isPictureCreated = false;
            }

            if (isPictureCreated)
            {
                this.OnNewPictureItemCreated(EventArgs.Empty);
            }

            // Busy mode ends and the list reloads whether creation succeeded or not.
            // NewPictureItemCreated is raised only on success; a failed reload leaves the list as
            // it was.
            this.EndBusyMode();
            try
            {
                await this.ReloadCloudItemsAsync();
            }
            catch (Exception)
            {
            }
        }

        private void OnPictureUploadControl_PictureUploadFailed(object sender, EventArgs e)
        {
            this.EndBusyMode();
        }

        /// <summary>
        /// Taps on group headers, and taps made while check mode is active, get only the base
        /// handling. Other taps copy the items and selection into the shared context before
        /// navigating.
        /// </summary>
        protected override void OnItemTap(RadDataBoundListBoxItem item, UIElement container, UIElement originalSource, System.Windows.Point hitPoint)
        {
            base.OnItemTap(item, container, originalSource, hitPoint);

            if (item.AssociatedDataItem is IDataSourceGroup)
            {
                return;
            }

            if (this.IsCheckModeActive)
            {
                return;
            }

            this.UpdateSelectedItem();

            if (this.SlideViewNavigationUri != null)
            {
                NavigateToPage(this.SlideViewNavigationUri);
            }
            else
            {
                NavigateToPage(SlidePageLocation);
            }
        }

        /// <summary>
        /// The download runs asynchronously, and the static handler picks up the result. Errors and
        /// cancellation end the share silently, with no message to the user.
        /// </summary>
        private static void SaveImageConfirmed(Uri imageUri)
        {
            // Downloading the image
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += OnWebClient_OpenReadCompleted;
            webClient.OpenReadAsync(imageUri);
        }

        // This happens when the image is just downloaded - check SaveImageConfirmed method
        private static void OnWebClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                return;
            }

            // One fixed temporary file name is reused for every share, and each download
            // overwrites it.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // Make sure the file is properly cleared before the next usage
                if (store.FileExists("TempIMAGE"))
                {
                    store.DeleteFile("TempIMAGE");
                }

                using (IsolatedStorageFileStream isfs = store.OpenFile("TempIMAGE", FileMode.OpenOrCreate))
                {
                    // Not all pictures are in jpg format, by converting them to bitmap and then to jpeg all should be fine

                    BitmapImage bitmap = new BitmapImage();
                    // None makes the bitmap decode as soon as SetSource is called, so the
                    // WriteableBitmap below gets real pixel dimensions.
                    bitmap.CreateOptions = BitmapCreateOptions.None;
                    StreamResourceInfo imageAsStream = new StreamResourceInfo(e.Result, null);
                    bitmap.SetSource(imageAsStream.Stream);
                    imageAsStream.Stream.Dispose();
                    WriteableBitmap image = new WriteableBitmap(bitmap);
                    // The image is saved at its full size, with orientation 0 and JPEG quality 85
                    // on the 0 to 100 scale.
                    image.SaveJpeg(isfs, image.PixelWidth, image.PixelHeight, 0, 85);
                }

                // Different operation on ISFS can't be done in parallel
                using (IsolatedStorageFileStream isfs = store.OpenFile("TempIMAGE", FileMode.Open, FileAccess.Read))
                {
                    // We cannot pass a stream directly to the sharing task
                    // We save the image in the picture library, then send to sharing window referencing the saved picture

                    MediaLibrary library = new MediaLibrary();
                    // The library name is stamped with the current time, formatted by the current
                    // culture.
                    string imageName = string.Format("SavedPicture{0}.jpg", DateTime.Now);
                    var savedPicture = library.SavePicture(imageName, isfs);

                    // Sharing dialog invocation
                    ShareMediaTask task = new ShareMediaTask();
                    // GetPath, from the PhoneExtensions namespace, returns the saved picture's
                    // file path, which is the form ShareMediaTask accepts.
                    task.FilePath = savedPicture.GetPath();
                    task.Show();
                }
            }
        }

        /// <summary>
        /// If the root visual is not a PhoneApplicationFrame, no navigation happens and no error is
        /// raised. RelativeOrAbsolute lets this take the component-style page paths above.
        /// </summary>
        private static void NavigateToPage(string pageLocation)
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

            if (frame != null)
            {
                frame.Navigate(new Uri(pageLocation, UriKind.RelativeOrAbsolute));
            }
        }

        private static void NavigateToPage(Uri pageUri)
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

            if (frame != null)
            {
                frame.Navigate(pageUri);
            }
        }

        /// <summary>
        /// Returns true only when the marker file exists. A storage error counts as "not yet", so
        /// the confirmation dialog is shown again.
        /// </summary>
        private static bool LoadSharingPreferences()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForDomain())
                {
                    return store.FileExists(ShareSettingsFileName);
                }
            }
            catch (IsolatedStorageException)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the empty marker file once and leaves an existing one alone. Storage errors are
        /// ignored, so in that case the dialog simply keeps appearing.
        /// </summary>
        private static void SaveSharingPreferences()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForDomain())
                {
                    if (!store.FileExists(ShareSettingsFileName))
                    {
                        using (store.OpenFile(ShareSettingsFileName, FileMode.Create))
                        {
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        /// <summary>
        /// This instance overload refreshes both items and selection from this gallery, while the
        /// static overload below changes only the selection.
        /// </summary>
        private void UpdateSelectedItem()
        {
            this.SetGalleryContext();
        }

        private static void UpdateSelectedItem(ICloudPictureItem item)
        {
            GalleryContext.SelectedItem = item;
        }

        private void OnCloudItemsLoaded(object sender, EventArgs e)
        {
            this.SetGalleryContext();
        }

        /// <summary>
        /// The view model is recreated if the finalizer has cleared it. Items takes this gallery's
        /// ItemsSource reference as it is, so the shared context and the list point at the same
        /// source.
        /// </summary>
        private void SetGalleryContext()
        {
            if (GalleryContext == null)
            {
                GalleryContext = new GalleryViewModel();
            }

            GalleryContext.Items = this.ItemsSource;
            GalleryContext.SelectedItem = this.SelectedItem;
        }
    }
}
