using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Telerik.Windows.Controls.Cloud.PictureGallery
{
    /// <summary>
    /// Page for presenting an image editor.
    /// </summary>
    public partial class EditPage : PhoneApplicationPage
    {
        /// <summary>
        /// Creates an instance of <see cref="EditPage"/> class.
        /// </summary>
        public EditPage()
        {
            this.InitializeComponent();
            // The editor binds to the shared gallery context rather than to a per-page instance.
            this.DataContext = RadCloudPictureGallery.GalleryContext;
        }

        private void OnImageEditor_ImageSaving(object sender, ImageSavingEventArgs e)
        {
            // The editor's own save is cancelled; the edited picture is saved to the cloud instead.
            e.Cancel = true;
            new SaveImageToCloudCommand().Execute(null);

            // GoBack throws when the back stack is empty, so the page stays open when there is
            // nothing to return to.
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }
    }
}
