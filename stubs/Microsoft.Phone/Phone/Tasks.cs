// Stand-in for the phone's launchers and choosers (Microsoft.Phone.Tasks): the browser task opens the address with
// the system's browser, the photo chooser is an open-file dialog; the store and share screens belong to the device,
// so their Show does nothing here.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1,
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string ContentIdentifier { get; set; }

        public void Show()
        {
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Process.Start(new ProcessStartInfo(this.Uri.AbsoluteUri) { UseShellExecute = true });
        }
    }

    public class ShareMediaTask
    {
        public string FilePath { get; set; }

        public void Show()
        {
        }
    }

    public enum TaskResult
    {
        None,
        OK,
        Cancel,
    }

    public class PhotoResult : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }

        public Stream ChosenPhoto { get; internal set; }

        public string OriginalFileName { get; internal set; }
    }

    public class PhotoChooserTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
            var result = new PhotoResult { TaskResult = TaskResult.Cancel };
            if (dialog.ShowDialog() == true)
            {
                result = new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = File.OpenRead(dialog.FileName), OriginalFileName = dialog.FileName };
            }

            EventHandler<PhotoResult> handler = this.Completed;
            if (handler != null)
            {
                handler(this, result);
            }
        }
    }
}
