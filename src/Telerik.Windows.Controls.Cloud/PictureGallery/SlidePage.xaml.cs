/*
 * Shows gallery pictures in a slide view bound to the shared gallery context, with a minimized
 * application bar for sharing, editing and deleting the slide on screen. Each menu handler casts
 * the slide view's selected item to ICloudPictureItem, which gives null for any other item type,
 * and passes it to the matching RadCloudPictureGallery call. After a successful delete the page
 * rebinds to the context and flags a gallery reload in phone application state. The bar is visible
 * only while the slide view is full screen.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud.PictureGallery
{
    /// <summary>
    /// Provides a UI for the Cloud picture content sharing.
    /// </summary>
    public partial class SlidePage : PhoneApplicationPage
    {
        /// <summary>
        /// Creates a new instance of the SlidePage class.
        /// </summary>
        public SlidePage()
        {
            InitializeComponent();
            this.SetDefaultApplicationBar();
            this.DataContext = RadCloudPictureGallery.GalleryContext;            
        }        

        private void SetDefaultApplicationBar()
        {
            // Create the container
            this.ApplicationBar = new ApplicationBar() { Mode = ApplicationBarMode.Minimized };

            // Create the ApplicationBar menuItems
            ApplicationBarMenuItem shareMenuItem = new ApplicationBarMenuItem(Cloud.Resources.Resources.ShareText);
            shareMenuItem.Click += this.OnShare_Click;

            ApplicationBarMenuItem editMenuItem = new ApplicationBarMenuItem(Cloud.Resources.Resources.EditText);
            editMenuItem.Click += this.OnEdit_Click;

            ApplicationBarMenuItem deleteMenuItem = new ApplicationBarMenuItem(Cloud.Resources.Resources.DeleteText);
            deleteMenuItem.Click += this.OnDelete_Click;

            // Add the menuItems to the ApplicationBar
            this.ApplicationBar.MenuItems.Add(shareMenuItem);
            this.ApplicationBar.MenuItems.Add(editMenuItem);
            this.ApplicationBar.MenuItems.Add(deleteMenuItem);            
        }

        private void OnShare_Click(object sender, System.EventArgs e)
        {
            RadCloudPictureGallery.Share(this.slideView.SelectedItem as ICloudPictureItem, true);
        }        

        private void OnEdit_Click(object sender, System.EventArgs e)
        {
            RadCloudPictureGallery.Edit(this.slideView.SelectedItem as ICloudPictureItem);
        }

        private async void OnDelete_Click(object sender, System.EventArgs e)
        {
            var result = await RadCloudPictureGallery.DeleteAsync(this.slideView.SelectedItem as ICloudPictureItem);
            if (result)
            {
                // Clearing the DataContext first makes the reassignment a real change, so bindings
                // refresh even though the same context object is set again.
                this.DataContext = null;
                this.DataContext = RadCloudPictureGallery.GalleryContext;
                // The flag lives in PhoneApplicationService state, which stays available across
                // page navigation.
                PhoneApplicationService.Current.State["ReloadGallery"] = true;
            }
        }

        /// <summary>
        /// Copies the slide view's selection into the shared gallery context; a selection that is
        /// not an ICloudPictureItem becomes null there.
        /// </summary>
        private void UpdateSelectedItem()
        {
            RadCloudPictureGallery.GalleryContext.SelectedItem = this.slideView.SelectedItem as ICloudPictureItem;
        }

        /// <summary>
        /// Handles the RadSlideView.SlideViewStateChanged event.
        /// </summary>  
        private void OnSlideView_SlideViewStateChanged(object sender, SlideViewStateChangedArgs e)
        {            
            // Any state other than FullScreen hides the menu, so share, edit and delete are only
            // reachable in full screen.
            this.ApplicationBar.IsVisible = e.NewState == SlideViewState.FullScreen;
        }
    }
}
