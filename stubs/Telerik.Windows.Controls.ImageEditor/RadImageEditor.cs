// Stand-in for the maker's image editor (phone control library): shows the source image and has no editing tools,
// so the modified image is the loaded image as a writeable bitmap; its context menu's "save" raises ImageSaving.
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

        public ImageSource ModifiedImage { get; private set; }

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
            var editor = (RadImageEditor)d;
            var source = e.NewValue as BitmapSource;
            editor.ModifiedImage = source == null ? null : new WriteableBitmap(source);
            editor.Content = new Image { Source = editor.ModifiedImage };
        }
    }
}
