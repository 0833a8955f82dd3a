// Stand-in for the maker's image editor (phone control library): shows the source image and has no editing tools,
// so the modified image is the loaded image as a writeable bitmap, taken when it is asked for (at save: an image at
// an http address is most likely still downloading when Source is set); its context menu's "save" raises ImageSaving.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    public class ImageSavingEventArgs : CancelEventArgs
    {
    }

    public class RadImageEditor : ContentControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(RadImageEditor), new PropertyMetadata(null, OnSourceChanged));

        public RadImageEditor()
        {
            var save = new MenuItem { Header = "save" };
            save.Click += (sender, e) => this.Save();
            this.ContextMenu = new ContextMenu();
            this.ContextMenu.Items.Add(save);
        }

        public event System.EventHandler<ImageSavingEventArgs> ImageSaving;

        public ImageSource Source
        {
            get { return (ImageSource)this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }

        /// <summary>The active tool; this editor has none.</summary>
        public object CurrentTool { get; private set; }

        public ImageSource ModifiedImage
        {
            get { var source = this.Source as BitmapSource; return source == null ? null : new WriteableBitmap(source); }
        }

        public void Save()
        {
            var args = new ImageSavingEventArgs();
            System.EventHandler<ImageSavingEventArgs> handler = this.ImageSaving;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadImageEditor)d).Content = new Image { Source = (ImageSource)e.NewValue };
        }
    }
}
