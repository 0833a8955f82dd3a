// Stand-in for the Silverlight-only members that WPF lacks (phone platform): the tap/hold gesture arguments,
// Application.RootVisual and Terminate, BitmapImage.SetSource, WriteableBitmap.SaveJpeg, the two-argument
// ProtectedData calls and the e-mail input scope, each mapped onto its WPF or .NET counterpart.
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Input
{
    /// <summary>
    /// GetPosition gives the point (0,0) when no mouse event was passed. The RootVisual setter
    /// replaces the main window's content on every call, while Silverlight lets RootVisual be set
    /// only once. The two-argument ProtectedData calls bind the data to the current Windows user.
    /// </summary>
    public class GestureEventArgs : RoutedEventArgs
    {
        private readonly MouseEventArgs mouse;

        public GestureEventArgs(MouseEventArgs mouse, object originalSource)
            : base(null, originalSource)
        {
            this.mouse = mouse;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            return this.mouse == null ? new Point() : this.mouse.GetPosition(relativeTo);
        }
    }

    public static class InputScopeNameValueExtensions
    {
        extension(InputScopeNameValue)
        {
            public static InputScopeNameValue EmailNameOrAddress
            {
                get { return InputScopeNameValue.EmailSmtpAddress; }
            }
        }
    }
}

namespace System.Windows
{
    public static class SilverlightApplicationExtensions
    {
        extension(Application application)
        {
            /// <summary>The root element: the content of the main window, which the setter creates if needed.</summary>
            public UIElement RootVisual
            {
                get { return application.MainWindow == null ? null : application.MainWindow.Content as UIElement; }
                set
                {
                    if (application.MainWindow == null)
                    {
                        application.MainWindow = new Window();
                    }

                    application.MainWindow.Content = value;
                }
            }

            public void Terminate()
            {
                application.Shutdown();
            }
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public static class SilverlightImagingExtensions
    {
        public static void SetSource(this BitmapImage bitmap, Stream source)
        {
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = source;
            bitmap.EndInit();
        }

        /// <summary>Writes the bitmap as JPEG at the given size and quality (orientation is not used).</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            BitmapSource source = bitmap;
            if (targetWidth != bitmap.PixelWidth || targetHeight != bitmap.PixelHeight)
            {
                source = new TransformedBitmap(bitmap, new ScaleTransform((double)targetWidth / bitmap.PixelWidth, (double)targetHeight / bitmap.PixelHeight));
            }

            var encoder = new JpegBitmapEncoder { QualityLevel = quality };
            encoder.Frames.Add(BitmapFrame.Create(source));
            encoder.Save(targetStream);
        }
    }
}

namespace System.Security.Cryptography
{
    public static class ProtectedDataExtensions
    {
        extension(ProtectedData)
        {
            public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
            {
                return ProtectedData.Protect(userData, optionalEntropy, DataProtectionScope.CurrentUser);
            }

            public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
            {
                return ProtectedData.Unprotect(encryptedData, optionalEntropy, DataProtectionScope.CurrentUser);
            }
        }
    }
}
